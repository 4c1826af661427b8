// Stand-in for the UI's layout components (UnityEngine.UI LayoutGroup, HorizontalLayoutGroup,
// VerticalLayoutGroup): the types only; they arrange nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour { }

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}

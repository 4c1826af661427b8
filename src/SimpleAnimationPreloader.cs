/*
 * Runs a startup sequence from Start: the assigned frame animation plays, its completion starts a
 * tween on its game object, and the tween's completion moves to the next scene.
 */
using UnityEngine;

/// <summary>
/// Simple preloader scene that plays an animation
/// </summary>
public class SimpleAnimationPreloader : MonoBehaviour
{
    //--------------------------------------------------------------

    /// <summary>
    /// Reference to the animationObject that will be played.
    /// </summary>
    public FramesAnimationUI animationObject;

    //--------------------------------------------------------------

    /// <summary>
    /// This function is called on the frame when a script is enabled just before any of the Update methods are called the first time.
    /// </summary>
    private void Start()
    {
        // Needs animationObject to be assigned, because it is used without a null check.
        animationObject.play(true, () =>
        {
            Utils.playTween(animationObject.gameObject, true, (a) => {
				// Reached only after both the animation and the tween have completed.
				CustomUnitySingletonPersistent<TransitionManager>.Instance.nextScene();
			}, true, -1f);
            
        });
    }

    //--------------------------------------------------------------
}

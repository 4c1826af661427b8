/*
 * An empty class deriving from CustomSingleton<TweenManger>, with no members.
 */
using UnityEngine;

public class TweenManger : CustomSingleton<TweenManger> {
}

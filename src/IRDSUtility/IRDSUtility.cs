/*
 * Extension methods that collect every component of type T on an object and all its descendants
 * into an array, depth first, with the root's own component first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IRDSUtility{
	public static class IRDSUtility {

		/// <summary>
		/// Obtain all the childs of an T type from a gameObject.
		/// </summary>
		public static T[] GetAllChilds<T>(this Transform aObj) where T : Component{
			List<T> allChilds = new List<T>();
			ProcessChild<T>(aObj,ref allChilds);
			return allChilds.ToArray();
		}

		/// <summary>
		/// Get all the childs of the GameObject.
		/// </summary>
		/// <returns>All the childs of the GameObject</returns>
		/// <param name="aObj">An Object with childs.</param>
		/// <typeparam name="T">The type Parameter.</typeparam>
		public static T[] GetAllChilds<T>(this GameObject aObj) where T : Component{
			List<T> allChilds = new List<T>();
			ProcessChild<T>(aObj.transform,ref allChilds);
			return allChilds.ToArray();
		}

		/// <summary>
		/// Recurses into every child in order; a node without T adds nothing, but its children are
		/// still searched.
		/// </summary>
		private static void ProcessChild<T>(Transform aObj,ref List<T> aList) where T : Component{
			T curComp = aObj.GetComponent<T>();
			if(curComp!=null){
				aList.Add(curComp);
			}
			foreach(Transform child in aObj){
				ProcessChild<T>(child,ref aList);
			}
		}
	}
}

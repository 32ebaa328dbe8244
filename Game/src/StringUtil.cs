/*
 * Builds a slash-separated path of names from the root down to a transform by collecting names
 * upward, then joining them in reverse.
 */
using UnityEngine;
using System.Collections;

public static class StringUtil
{
	public static string TransformToFullName(Transform transform)
	{
		System.Collections.ArrayList hierarchy = new System.Collections.ArrayList();
		GetNameRecursivelyUp(transform,hierarchy);

		string name=string.Empty;
		// Root A with child B gives the list [B, A] and the name A/B.
		for( int i=hierarchy.Count-1; i>=0; i-- )
		{
			name += hierarchy[i];
			if( i != 0 ) name += "/";
		}
		return name;
	}
	
	private static void GetNameRecursivelyUp(Transform transform, System.Collections.ArrayList list)
	{
		list.Add(transform.name);
		if (transform.parent != null)
			GetNameRecursivelyUp(transform.parent, list);
	}	
}

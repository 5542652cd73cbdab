/*
 * Holds one integer id on a GameObject, readable through a property.
 */
using UnityEngine;

public class GstoryKeepClass : MonoBehaviour
{
	public int gstoryId;

	public int GstoryId
	{
		get { return gstoryId; } 
		set { gstoryId = value; }
	}
}

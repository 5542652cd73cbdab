/*
 * Switches the UITexture on this GameObject between two textures: _checkBox1 for on, _checkBox2
 * for off.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckBoxUITexture : MonoBehaviour {
	public Texture2D _checkBox1;
	public Texture2D _checkBox2;

	public void CheckBoxOn()
	{
		GetComponent<UITexture>().mainTexture = _checkBox1;
	}

	public void CheckBoxOff()
	{
		GetComponent<UITexture>().mainTexture = _checkBox2;
	}
}

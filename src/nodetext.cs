/*
 * Sets the text of a TextMesh placed on a node.
 */
using UnityEngine;

public class nodetext : MonoBehaviour {
	public TextMesh txt;

	public void SetText(string str) {
		txt.text=str;
	}
}

/*
 * Holds one ranking entry built from a string array of id, name and stage, deriving its picture
 * URL from the id.
 */
using UnityEngine;

public class FacebookUserRank {
	public FacebookUserRank(string[] _strData) {
		Id = _strData[0];
		Name = _strData[1];
		Stage = _strData[2];
		PicUrl = FacebookManager.GetPictureUrl(Id);
	}
	
	public string Id = string.Empty;
	public string Name = string.Empty;
	public string Stage = string.Empty;
	public string PicUrl = string.Empty;
	public Texture2D PicTex = null;
	public GameObject Icon;
}

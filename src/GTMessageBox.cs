using UnityEngine;

/// <summary>
/// Shows the message box prefab and passes the answer ("Ok" or "Cancel") by name to a method of a
/// scene object.
/// </summary>
public class GTMessageBox
{
	private const string c_prefabPath = "Menus/GTUnityMessageBox";
	
	public static void ShowMessageBox(string p_title, string p_message, string p_receiverObject, string p_receiverMethod)
	{
		GameObject boxObject = Object.Instantiate(Resources.Load(c_prefabPath)) as GameObject;
		GTUnityMessageBox box = boxObject.GetComponent<GTUnityMessageBox>();
		// The receiver is looked up by name when the answer comes, not now.
		box.Initialize(p_title + "\n" + p_message, delegate(GTUnityMessageBox.MsgBoxResponse p_response)
		{
			GameObject.Find(p_receiverObject).SendMessage(p_receiverMethod, p_response.ToString());
		});
	}
}

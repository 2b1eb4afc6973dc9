/*
 * Message box whose OK and Cancel buttons pass the choice to a callback and then destroy the box.
 * Initialize must supply the callback before either button fires.
 */
using UnityEngine;

public class GTUnityMessageBox : MonoBehaviour {

	public enum MsgBoxResponse
	{
		Cancel,
		Ok
	}
	
	public delegate void MsgBoxCallback(MsgBoxResponse p_response);
	
	private MsgBoxCallback m_callback;

	public GTButton m_btn_ok;
	public GTButton m_btn_cancel;
	
	public GUIText m_text;
	
	// Use this for initialization
	void Start () 
	{
		// Wiring happens in Start and replaces any action already set on the buttons.
		m_btn_ok.m_btnAction = OnOk;
		m_btn_cancel.m_btnAction = OnCancel;
	}
	
	private void OnOk()
	{
		m_callback(MsgBoxResponse.Ok);
		Destroy(gameObject);
	}
	
	private void OnCancel()
	{
		m_callback(MsgBoxResponse.Cancel);
		Destroy(gameObject);
	}
	
	public void Initialize(string p_msgText, MsgBoxCallback p_callback)
	{
		m_text.text = p_msgText;
		m_callback = p_callback;
	}
}

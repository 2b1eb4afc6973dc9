/*
 * Walks the player through the first tutorial by reacting to Msg handler calls, each of which
 * updates the shared tutorial arrow and scroll text taken from TQScriptController.Instance.
 * MsgGameStarted must run before the other handlers, because it fetches the arrow and scroll they
 * use. The arrow moves between Steve and the teabag tile as selection changes, and m_arrowTarget
 * stops it being moved again onto the target it already marks. A broken path parks the arrow until
 * MsgPathClosed, and FlashBackground pulses the background until the camera is first moved or five
 * seconds pass.
 */
using UnityEngine;
using System.Collections;

public class TQTutorial1Script : MonoBehaviour {
  /// <summary>
  /// Height above a target, along its up axis, at which the arrow hovers while pointing down at it.
  /// </summary>
  private const float c_offset = 6.0f;

  private TQScriptController m_parent;
  private TQTutorialArrow m_arrow;
  private TQTutorialScroll m_scroll;

  private bool m_isFinished;
  private bool m_pathBroken;
  /// <summary>
  /// Set by any handler that shows the player has acted; it also ends the FlashBackground loop
  /// early.
  /// </summary>
  private bool m_camHasBeenMoved;

  private TQScriptController.ArrowTarget m_arrowTarget;

  private void Awake() {
    m_parent = TQScriptController.Instance;

    m_arrowTarget = TQScriptController.ArrowTarget.None;

    m_isFinished = false;
    m_pathBroken = false;
    m_camHasBeenMoved = false;
  }

  public void MsgGameStarted() {
    m_isFinished = false;
    m_camHasBeenMoved = false;

    // Get the components
    m_arrow = m_parent.m_arrow;
    m_scroll = m_parent.m_scroll;

    // Start the first objective
    m_arrowTarget = TQScriptController.ArrowTarget.None;
    m_scroll.SwitchText("Touch and drag outside cube to rotate camera");

    StartCoroutine("FlashBackground");
  }

  private IEnumerator FlashBackground() {
    GUITexture backgroundImage = GameObject.Find("Background Image").GetComponent<GUITexture>();

    float timePassed = 0f;
    Color baseColor = backgroundImage.color;
    while(!m_camHasBeenMoved && timePassed < 5.0f) {
      // Sine with a two-second period; Color.Lerp clamps t to 0..1, so the negative half holds the
      // base colour. At 0.5 s t is 1 (full yellow), and from 1 s to 2 s the colour stays at the
      // base.
      float t = Mathf.Sin(timePassed * 2 * Mathf.PI / 2);
      Color currentColor = Color.Lerp(baseColor, Color.yellow, t);

      backgroundImage.color = currentColor;

      yield return new WaitForEndOfFrame();

      timePassed += Time.deltaTime;
    }

    backgroundImage.color = baseColor;

    // Cause a click on Steve so the script continues
    if(!m_camHasBeenMoved) {
      // Points the arrow at Steve when the player never moved the camera within the five seconds.
      MsgDeselectSteve();
    }
  }

  public void MsgSelectSteve() {
    if(m_isFinished || m_pathBroken)
      return;

    m_camHasBeenMoved = true;

    if(m_arrowTarget != TQScriptController.ArrowTarget.Teabag) {
      GameObject teabag = m_parent.Teabag;

      m_arrow.EnableJump(true);
      m_arrow.MoveTo(teabag.transform.position + teabag.transform.up * c_offset, -teabag.transform.up);
      m_arrowTarget = TQScriptController.ArrowTarget.Teabag;
    }

    // Set outside the check, so the text is shown again even when the arrow already marks the
    // teabag.
    m_scroll.SwitchText("Tap on the Teabag Tile");
  }

  public void MsgDeselectSteve() {
    if(m_isFinished || m_pathBroken)
      return;

    m_camHasBeenMoved = true;

    if(m_arrowTarget != TQScriptController.ArrowTarget.Steve) {
      GameObject steve = m_parent.Steve;

      m_arrow.EnableJump(true);
      m_arrow.MoveTo(steve.transform.position + steve.transform.up * c_offset, -steve.transform.up);
      m_arrowTarget = TQScriptController.ArrowTarget.Steve;

      m_scroll.SwitchText("Tap on Steve");
    }
  }

  public void MsgPathBroken() {
    if(m_isFinished)
      return;

    m_camHasBeenMoved = true;
    m_pathBroken = true;
    m_arrow.PointTo(Vector3.zero, Vector3.up);
    m_arrow.EnableJump(false);
    m_arrowTarget = TQScriptController.ArrowTarget.None;

    m_scroll.SwitchText("Reset the cube if you get stuck...");
  }

  public void MsgPathClosed() {
    if(m_isFinished)
      return;

    m_pathBroken = false;
    MsgDeselectSteve();
  }

  public void MsgCameraMoved() {
    if(m_isFinished)
      return;

    if(!m_camHasBeenMoved) {
      MsgDeselectSteve();
      m_camHasBeenMoved = true;
    }
  }
}

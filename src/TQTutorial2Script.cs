/*
 * Runs the second tutorial: it first shows a drag hint for rotating the selection, then points the
 * shared arrow at Steve or the teabag tile as Msg handlers report selection and path changes.
 * m_pathBroken starts true, so the Steve and teabag prompts stay off until MsgPathClosed reports a
 * closed path. MsgPathBroken turns them off again and parks the arrow.
 */
using UnityEngine;

public class TQTutorial2Script : MonoBehaviour {
  private const float c_offset = 6.0f;

  private TQScriptController m_parent;
  private TQTutorialArrow m_arrow;
  private TQTutorialScroll m_scroll;

  private bool m_pathBroken;
  private bool m_isFinished;

  private TQScriptController.ArrowTarget m_arrowTarget;

  private void Awake() {
    m_parent = TQScriptController.Instance;

    m_arrowTarget = TQScriptController.ArrowTarget.None;

    m_pathBroken = true;
    m_isFinished = false;
  }

  public void MsgGameStarted() {
    m_isFinished = false;

    // Get the components
    m_arrow = m_parent.m_arrow;
    m_scroll = m_parent.m_scroll;

    // From here on its some work to make it fit nicely on the screen
    m_arrow.PointTo(new Vector3(5.0f, 15f, 21.0f), Vector3.back);
    // The drag hint runs straight down from y 15 to y -15, at the same x and z as the arrow's
    // pointing spot.
    m_arrow.ShowDrag(new Vector3(5.0f, 15.0f, 21.0f), new Vector3(5.0f, -15.0f, 21.0f));
    m_scroll.SwitchText("Drag to rotate selection");

    m_pathBroken = true;
    m_isFinished = false;
  }

  public void MsgSelectSteve() {
    if(m_isFinished)
      return;

    // Prompts only while the path is closed; otherwise the broken-path message set by
    // MsgPathBroken stays shown.
    if(!m_pathBroken) {
      GameObject teabag = m_parent.Teabag;

      m_arrow.EnableJump(true);
      m_arrow.MoveTo(teabag.transform.position + teabag.transform.up * c_offset, -teabag.transform.up);
      m_arrowTarget = TQScriptController.ArrowTarget.Teabag;
      m_scroll.SwitchText("Tap on the Teabag Tile");
    }
  }

  public void MsgDeselectSteve() {
    if(m_isFinished)
      return;

    if(!m_pathBroken) {
      GameObject steve = m_parent.Steve;

      m_arrow.EnableJump(true);
      m_arrow.MoveTo(steve.transform.position + steve.transform.up * c_offset, -steve.transform.up);
      m_arrowTarget = TQScriptController.ArrowTarget.Steve;
      m_scroll.SwitchText("Tap on Steve");
    }
  }

  public void MsgRotateSelection() {
    if(m_isFinished)
      return;

    // Halts the arrow once the player rotates the selection.
    m_arrow.Halt();
  }

  public void MsgPathBroken() {
    if(m_isFinished)
      return;

    m_pathBroken = true;
    m_arrow.PointTo(Vector3.zero, Vector3.up);
    m_arrow.EnableJump(false);
    m_arrowTarget = TQScriptController.ArrowTarget.None;
    m_scroll.SwitchText("Reset the cube if you get stuck...");
  }

  public void MsgPathClosed() {
    if(m_isFinished)
      return;
        
    // Acts only on the change from broken to closed, so repeated calls don't move the arrow again.
    if(m_pathBroken) {
      m_pathBroken = false;
      GameObject steve = m_parent.Steve;

      m_arrow.EnableJump(true);
      m_arrow.MoveTo(steve.transform.position + steve.transform.up * c_offset, -steve.transform.up);
      m_arrowTarget = TQScriptController.ArrowTarget.Steve;
      m_scroll.SwitchText("Tap on Steve");
    }
  }
}

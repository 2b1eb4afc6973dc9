using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Curls a two-sided page mesh by bending vertices around a cone, then swings them about the y
/// axis.
/// </summary>
public class GTFlippingPage : MonoBehaviour {
  // Vertices on which to perform transformations, acquired on awake
  private static Vector3[] s_baseVertices; // acquired once at the beginning, should not be changed at all

  // Static private
  private static readonly Vector3 c_vertexOffset = new Vector3(5f, 0f, 5f);

  private MeshFilter m_meshFilterFront;
  private MeshFilter m_meshFilterBack;

  // Serialized public
  public GameObject m_frontSide;
  public GameObject m_backSide;
  public float m_flipTime;
  public bool m_flattenOnLoad;

  // Transformation values
  public float B; // offset in x direction
  public float rho; // rotation around y axis
  public float theta = 90f; // rotation around x axis
  public float A = -5.0f; // offset in the z direction


  private void Awake() {
    // Get the mesh filter components
    m_meshFilterFront = m_frontSide.GetComponent<MeshFilter>();
    m_meshFilterBack = m_backSide.GetComponent<MeshFilter>();

    Mesh baseMesh = m_meshFilterFront.mesh;

    if(s_baseVertices == null) {
      s_baseVertices = new Vector3[baseMesh.vertices.Length];
      for(int i = 0; i< baseMesh.vertices.Length; ++i) {
        s_baseVertices[i] = (baseMesh.vertices[i] + c_vertexOffset);
      }
    }
  }


  private void Start() {
    AdjustScale();

    // Get individual mesh filters
    m_meshFilterFront = m_frontSide.GetComponent<MeshFilter>();
    m_meshFilterBack = m_backSide.GetComponent<MeshFilter>();

    // Reversing the winding makes the back mesh face the opposite way to the front, because both
    // meshes share the same vertex positions.
    FlipBackSideTriangles();
    FlipUVs();

    // Check for debug flattening
    if(m_flattenOnLoad)
      Flatten();
  }

  private void AdjustScale() {
    // Scales the page width by the screen aspect ratio relative to 3:2, where the ratio is width /
    // (height/2). For example, 960x640 gives ratio 3 and factor 1.
    int h = Screen.height/2;
    float ratio = (float)Screen.width/h;
    float widthFactor = ratio / 3.0f;
    Debug.Log("Width Factor:" + widthFactor);

    // Scale and position
    float newScale = transform.localScale.x*widthFactor;
    transform.localScale = new Vector3(newScale, 1.0f, 1.0f);

    Vector3 pos = transform.position;
    // The divisor 1.5 matches the reference factor above, so x is kept proportional to the new
    // scale.
    pos.x = (pos.x/1.5f) * newScale;
    transform.position = pos;
  }


  public void SetZPos(float p_z) {
    Vector3 pos = transform.position;
    pos.z = p_z;
    transform.position = pos;
  }


  public void SetImage(string p_path) {
    // Load image texture from resources
    Texture2D texture = Resources.Load(p_path) as Texture2D;

    // Get the front material
    MeshRenderer mrend = (MeshRenderer)m_frontSide.renderer;
    mrend.material.mainTexture = texture;
  }

  public void Flatten() {
    TransformPage(10.0f, -15.0f, 12.0f, 0.0f);
  }


  public void FlipOut() {
    StartCoroutine(Flip(true));
  }

  public void FlipIn() {
    StartCoroutine(Flip(false));
  }

  private void FlipBackSideTriangles() {
    int[] tris = m_meshFilterBack.mesh.triangles;

    for(int i=0; i<tris.Length; i+=3) {
      int index = tris[i];
      tris[i] = tris[i+2];
      tris[i+2] = index;
    }

    m_meshFilterBack.mesh.triangles = tris;
  }

  // No flip on the back side
  private void FlipUVs() {
    Vector2[] uvs = m_meshFilterFront.mesh.uv;

    for(int i=0; i<uvs.Length; ++i) {
      // Mirror uvs on image
      uvs[i].x = 1.0f - uvs[i].x;
      uvs[i].y = 1.0f - uvs[i].y;
    }

    m_meshFilterFront.mesh.uv = uvs;
  }


  private IEnumerator Flip(bool p_flipOut) {
    // Get the audio source
    AudioSource audioSource = GetComponent<AudioSource>();

    // Play the sound
    if(TQStateTracker.Instance.SoundOn) {
      audioSource.Play();
    }

    float timePassed = 0;
    // On flip in, time runs backwards, so the tween plays in reverse from B = -5 back to 11.
    while(timePassed < m_flipTime) {
      float timePassedFinal;

      // Correct for flipping out....
      if(p_flipOut) {
        timePassedFinal = timePassed;
      }
      else {
        timePassedFinal = m_flipTime - timePassed;
      }

      // theta is in degrees here, converted for TransformPage. A fixed 10 degree cone with only B
      // animated gives the sweeping curl.
      theta = 10.0f;
      A = -15.0f;
      B = GTEasing.linearTween(timePassedFinal, 11.0f, -16.0f, m_flipTime);

      timePassed += Time.deltaTime;

      TransformPage(theta*Mathf.Deg2Rad, A, B, 0.0f);

      yield return new WaitForEndOfFrame();
    }

    // Stop playing the sound
    audioSource.Stop();

    // Notifies parents after the last frame. A missing receiver is allowed.
    SendMessageUpwards("FlipFinished", this, SendMessageOptions.DontRequireReceiver);
  }


  // theta = angle of rotation
  private void TransformPage(float p_theta, float p_A, float p_B, float p_rho) {
    Vector3[] newVertices = new Vector3[s_baseVertices.Length];

    for(int i=0; i<s_baseVertices.Length; ++i) {
      // Describe the temp variables
      float c, d, gamma;

      // Get the created vertices based on the base vertices
      Vector3 P = s_baseVertices[i];

      // Compute c
      c = Mathf.Sqrt(Mathf.Pow(P.x - p_B, 2.0f) + Mathf.Pow(P.z - p_A, 2.0f));
      d = c * Mathf.Sin(p_theta);

      // Vertices left of the fold line B stay flat, and only those past it are wrapped onto the
      // cone.
      if(P.x < p_B) {
        gamma = 0f;
      }
      else {
        gamma = Mathf.Asin((P.x - p_B)/c) / Mathf.Sin(p_theta);
      }

      // Transformation step 1
      Vector3 P_t;

      P_t = new Vector3();

      if(P.x < p_B) {
        P_t.x = P.x;
      }
      else {
        P_t.x = p_B + d * Mathf.Sin(gamma);
      }

      if(P.x < p_B) {
        P_t.y = P.z;
      }
      else {
        P_t.y = c + p_A - d* (1 - Mathf.Cos(gamma)) * Mathf.Sin(p_theta);
      }
      P_t.z = d * (1 - Mathf.Cos(gamma)) * Mathf.Cos(p_theta);


      // Transformation step 2
      Vector3 P_tt;

      P_tt = new Vector3();
      P_tt.x = P_t.x * Mathf.Cos(p_rho) - P_t.z*Mathf.Sin(p_rho);
      P_tt.y = P_t.y;
      P_tt.z = P_t.x * Mathf.Sin(p_rho) + P_t.z * Mathf.Cos(p_rho);

      // Save it for later
      newVertices[i] = P_tt;
    }

    // Adjust front side mesh

    m_meshFilterFront.mesh.vertices = newVertices;
    m_meshFilterFront.mesh.RecalculateNormals();

    // Set the back size mesh
    m_meshFilterBack.mesh.vertices = newVertices;

    // Correct for normals starting
    // The back faces are reversed, so the front normals are negated to keep lighting consistent on
    // the back.
    Vector3[] fnor = new Vector3[m_meshFilterFront.mesh.normals.Length];
    for(int n = 0; n < m_meshFilterFront.mesh.normals.Length; n++) {
      fnor[n] = m_meshFilterFront.mesh.normals[n] * -1.0f;
    }

    // Set the normals
    m_meshFilterBack.mesh.normals = fnor;


    m_meshFilterBack.mesh.RecalculateBounds();
    m_meshFilterFront.mesh.RecalculateBounds();
  }
}

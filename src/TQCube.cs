/*
 * Builds a puzzle cube from a binary level asset chosen by the tracked world and level numbers,
 * then passes player input to two selection layers that highlight, walk and rotate slices of it.
 * Touching a piece's face picks two candidate planes through that piece. Dragging far enough along
 * one plane's direction starts its rotation and locks the cube. The cube stays locked until
 * MsgRotationFinished writes the turned slice back into the 3D array and unlocks it. Steve
 * selection, path queries and the goal check all share the first selection layer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TQCube : MonoBehaviour
{
    #region Public data members

    // The number of quads on each side
    public int m_cubeSize;
    /// <summary>
    /// Duration handed to the selection layers' RotateCW and RotateCCW calls.
    /// </summary>
    public float m_rotationTime;
    public TQSelectionLayer m_selectionLayerPrefab;
    public GameObject m_cubePiece;
    /// <summary>
    /// World spacing between piece centres, used to spread the spawned pieces.
    /// </summary>
    public float m_pieceSize;
    public TQSteve m_steve;

    #endregion

    #region Private data members

    /// <summary>
    /// Indexed by array position (x, y, z), each in 0..m_cubeSize-1; InsertArray keeps this array
    /// in step with each piece's ArrayPosition after every rotation.
    /// </summary>
    private TQCubePiece[,,] m_cubePieces;
    private TQSelectionLayer m_selection1;
    private TQSelectionLayer m_selection2;
    /// <summary>
    /// Set through GrailCreated when a tile carrying the Grail flag is added, and read by
    /// IsGoalReachable.
    /// </summary>
    private TQTile m_grailTile;

    // Is the cube locked
    private bool m_isLocked = false;

    #endregion

    #region Properties

    // Is the cube locked
    public bool IsLocked
    {
        get
        {
            return m_isLocked;
        }
    }

    #endregion

    #region MonoBehaviour methods

    /// <summary>
    /// LoadCube must run first: it reads m_cubeSize from the level, and CreateSelectionLayer passes
    /// that size to each layer's Initialize.
    /// </summary>
    void Start()
    {                
        LoadCube();
        m_selection1 = CreateSelectionLayer();
        m_selection2 = CreateSelectionLayer();
    }

    /// <summary>
    /// The level asset is a run of little-endian Int32 values: cube size, tile count, five values
    /// per tile (type, side, x, y, z), then optionally silver and gold scores. A size-3 level with
    /// two tiles takes 4 + 4 + 2 × 20 = 48 bytes, or 56 with scores.
    /// </summary>
    void LoadCube()
    {
        // Load the level
        int worldNr = TQStateTracker.Instance.m_worldNr;
        // A world or level number of zero or below falls back to 1, so an unset tracker still
        // loads the first level.
        if (worldNr <= 0) worldNr = 1;
        int levelNr = TQStateTracker.Instance.m_levelNr;
        if (levelNr <= 0) levelNr = 1;

        string levelPath = "World" + worldNr + "/level_map_" + levelNr;
        string levelLocation = "Levels/" + levelPath;
        TextAsset level = Resources.Load(levelLocation) as TextAsset;

        Stream stream = new MemoryStream(level.bytes);
        BinaryReader fileStream = new BinaryReader(stream);

        // Read the first integer, i.e. the cube size
        m_cubeSize = fileStream.ReadInt32();

        // Spawn all cube pieces
        SpawnCubePieces();

        // Read the second integer, i.e. the number of tiles on the map
        int numberOfTiles = fileStream.ReadInt32();

        // Read and place the tiles according to the map
        for (int i = 0; i < numberOfTiles; i++)
        {
            // Tile coordinates index m_cubePieces directly, so each must lie in 0..size-1; the
            // side value picks which face of that piece receives the tile.
            int tileType = fileStream.ReadInt32();
            int cubeSide = fileStream.ReadInt32();

            // Array (cube space) position of the cube
            int posX = fileStream.ReadInt32();
            int posY = fileStream.ReadInt32();
            int posZ = fileStream.ReadInt32();

            // Get the cube piece to place the tile on
            TQCubePiece piece = m_cubePieces[posX, posY, posZ];
            piece.AddTile((TQTileType)tileType, (CubeSide)cubeSide);
        }

        // Silver score and gold score
        int silverScore = 0;
        int goldScore = 0;

        // PeekChar returns -1 at the end of the stream, so a level without the two score integers
        // leaves both scores at 0.
        if (fileStream.PeekChar() != -1)
        {
            silverScore = fileStream.ReadInt32();
            goldScore = fileStream.ReadInt32();
        }

        TQGameController.Instance.SilverScore = silverScore;
        TQGameController.Instance.GoldScore = goldScore;

        Debug.Log(silverScore);
        Debug.Log(goldScore);

        fileStream.BaseStream.Position = 0;

        // Close
        fileStream.Close();
        stream.Close();
    }

    /// <summary>
    /// Clears both selections and destroys every piece, which also removes the tiles parented to
    /// them, then reloads the level. The existing selection layers are kept rather than recreated.
    /// </summary>
    public void Reset()
    {
        m_selection1.Clear();
        m_selection2.Clear();

        foreach (var cubePiece in m_cubePieces)
        {
            Destroy(cubePiece.gameObject);
        }

        LoadCube();
    }

    #endregion

    #region Other methods

    /// <summary>
    /// Instantiates the layer prefab as a child of the cube and sizes it with the current
    /// m_cubeSize.
    /// </summary>
    TQSelectionLayer CreateSelectionLayer()
    {
        TQSelectionLayer selectionLayer = Instantiate(m_selectionLayerPrefab) as TQSelectionLayer;
        selectionLayer.transform.parent = transform;
        selectionLayer.Initialize(m_cubeSize);
        return selectionLayer;
    }

    void SpawnCubePieces()
    {
        // Specify positions of center and the spacing between cubes
        m_cubePieces = new TQCubePiece[m_cubeSize, m_cubeSize, m_cubeSize];
            
        for (int i = 0; i < m_cubeSize; i++)
        {
            // Centres the grid on the cube's origin: with size 3 and piece size 1, indices 0, 1, 2
            // map to -1, 0, 1; with size 2 they map to -0.5 and 0.5.
            float x = (i + 0.5f - m_cubeSize / 2f) * m_pieceSize;
            for (int j = 0; j < m_cubeSize; j++)
            {
                float y = (j + 0.5f - m_cubeSize / 2f) * m_pieceSize;
                for (int k = 0; k < m_cubeSize; k++)
                {
                    float z = (k + 0.5f - m_cubeSize / 2f) * m_pieceSize;

                    GameObject cubePieceObj = Instantiate(m_cubePiece) as GameObject;
                    Vector3 position = new Vector3(x, y, z);
                    cubePieceObj.transform.position = position;
                    cubePieceObj.transform.parent = transform;

                    TQCubePiece cubePiece = cubePieceObj.GetComponent<TQCubePiece>();
                    cubePiece.Initialize(this, new Vector3(i, j, k));
                    m_cubePieces[i, j, k] = cubePiece;
                }
            }
        }
    }

    void Update()
    {

    }

    #endregion

    #region Interface

    /// <summary>
    /// Fills both selection layers with the two planes through the touched piece that are
    /// candidates for rotation, then highlights them. Nothing happens while a rotation is running.
    /// </summary>
    public void HandleMouseDown(Vector3 p_arrayPosition, CubeSide p_side)
    {
        // Calculate the inverse p_side
        if (m_isLocked)
            return;
        // Bitwise-inverts the side value so that its own bits are cleared. For a side value with
        // bits set, touching an X face therefore cannot give c1 = X, and touching a Z face cannot
        // give c2 = Z; those cases fall back to Y.
        CubeSide invertedP_side = (CubeSide)(~(int)p_side);

        CubeSide c1 = (invertedP_side & CubeSide.X) == CubeSide.X ? CubeSide.X : CubeSide.Y;
        CubeSide c2 = (invertedP_side & CubeSide.Z) == CubeSide.Z ? CubeSide.Z : CubeSide.Y;
        m_selection1.AddSelection(SelectPlane(p_arrayPosition, c1), c1);
        m_selection2.AddSelection(SelectPlane(p_arrayPosition, c2), c2);

        m_selection1.HighlightSelection(true);
        m_selection2.HighlightSelection(true);
    }

    /// <summary>
    /// Puts the plane through Steve's piece into the first layer, marks walkable pieces from
    /// Steve's position, darkens every tile and then relights only the walkable ones.
    /// </summary>
    public void HandleSteveSelection(TQCubePiece p_stevePiece, CubeSide p_side)
    {
        // Select rotation plane
        if (m_isLocked)
            return;

        m_selection1.AddSelection(SelectPlane(p_stevePiece.ArrayPosition, p_side), p_side);
        // Find walkable pieces
        m_selection1.FindWalkables(p_stevePiece);

        // Unhighlight all tiles
        DarkenAllTiles(true);

        // Highlight walkable pieces
        m_selection1.HighlightTiles(true);
    }

    void DarkenAllTiles(bool p_doDarken)
    {
        foreach (var cubePiece in m_cubePieces)
        {
            cubePiece.DarkenTiles(p_doDarken);
        }
    }

    /// <summary>
    /// Returns an n×n slice with the coordinate on the given axis held at the piece's value. Any
    /// side other than X or Y is treated as Z.
    /// </summary>
    TQCubePiece[,] SelectPlane(Vector3 p_arrayPosition, CubeSide p_side)
    {
        TQCubePiece[,] plane = new TQCubePiece[m_cubeSize, m_cubeSize];

        for (int i = 0; i < m_cubeSize; i++)
        {
            for (int j = 0; j < m_cubeSize; j++)
            {
                if (p_side == CubeSide.X)
                {
                    plane[i, j] = m_cubePieces[(int)p_arrayPosition.x, i, j];
                }
                else if (p_side == CubeSide.Y)
                {
                    plane[i, j] = m_cubePieces[i, (int)p_arrayPosition.y, j];
                }
                else
                {
                    plane[i, j] = m_cubePieces[i, j, (int)p_arrayPosition.z];
                }

            }
        }

        return plane;
    }

    /// <summary>
    /// Pathfinding runs on the first selection's plane and side, so it depends on
    /// HandleSteveSelection having filled that layer.
    /// </summary>
    public List<Vector3> GetPath(TQCubePiece p_start, TQCubePiece p_end)
    {
        return GTAstar.FindPath(m_selection1.Pieces, m_selection1.Side, m_cubeSize, p_start, p_end);
    }

    public bool IsPieceWalkable(TQCubePiece p_piece)
    {
        return m_selection1.IsPieceWalkable(p_piece);
    }

    #endregion

    #region Interface methods

    /// <summary>
    /// Compares the drag vector against each layer's drag direction with a dot product and rotates
    /// the first plane that passes ±50. The first layer is checked first, so it wins when both
    /// pass. Returns true when the cube is locked, including when it was already locked on entry.
    /// </summary>
    public bool HandleDrag(Vector3 p_dragVector)
    {
        if (m_isLocked)
            return true;
        // Calculate distance from p_dragVector to each selection vector
        // The larger the greater similarity
        float d1 = Vector3.Dot(p_dragVector, m_selection1.DragDirection);
        float d2 = Vector3.Dot(p_dragVector, m_selection2.DragDirection);

        // Check if distance is big enough to rotate
        if (d1 > 50 || d1 < -50)
        {
            if (TQStateTracker.Instance.SoundOn)
            {
                GetComponent<AudioSource>().Play();
            }
            // A positive dot turns the plane CCW and a negative one CW: a dot of 60 gives CCW, -60
            // gives CW, and 30 does nothing.
            if (d1 > 0)
                // Rotate
                m_selection1.RotateCCW(m_rotationTime);

            else
                m_selection1.RotateCW(m_rotationTime);

            // Lock cube
            m_isLocked = true;
        }
        else if (d2 > 50 || d2 < -50)
        {
            if (TQStateTracker.Instance.SoundOn)
            {
                GetComponent<AudioSource>().Play();
            }

            if (d2 > 0)
                // Rotate
                m_selection2.RotateCCW(m_rotationTime);
            else
                m_selection2.RotateCW(m_rotationTime);

            // Lock cube
            m_isLocked = true;
        }

        // Once a rotation starts, only the highlights are removed here; the selections are cleared
        // when the rotation reports back.
        if (m_isLocked)
            DeselectPlanes();

        return m_isLocked;
    }

    public void DeselectPlanes()
    {
        m_selection1.HighlightSelection(false);
        m_selection2.HighlightSelection(false);
    }

    public void DeselectTiles()
    {
        DarkenAllTiles(false);
    }

    /// <summary>
    /// The slice must be written back before the cube unlocks, so any input that follows sees
    /// pieces at their new array positions.
    /// </summary>
    public void MsgRotationFinished(TQCubePiece[,] p_rotatedPieces)
    {
        GetComponent<AudioSource>().Stop();
        TQMenuAudio.Instance.PlayClick();

        InsertArray(p_rotatedPieces);

        m_isLocked = false;
        m_selection1.Clear();
        m_selection2.Clear();

        TQGameController.Instance.OnRotationFinished();
    }

    #endregion

    #region Game play methods

    void GrailCreated(TQTile p_tile)
    {
        m_grailTile = p_tile;
    }

    /// <summary>
    /// Returns false unless Steve and the grail face the same world axis and lie in the same slice
    /// along it. It then builds a temporary walkable set in the first selection layer and tests the
    /// grail piece against it, clearing that layer before and after.
    /// </summary>
    public bool IsGoalReachable()
    {
        CubeSide grailSide = TQCubePiece.FindSelectedSide(m_grailTile.transform.up);
        CubeSide steveSide = TQCubePiece.FindSelectedSide(m_steve.transform.up);

        if (grailSide != steveSide)
            return false;

        TQCubePiece stevepiece = m_steve.ParentPiece;
        TQCubePiece grailPiece = m_grailTile.ParentPiece;

        // Example: both face Y, Steve at (0,2,1) and grail at (2,2,0); the y values match, so the
        // walk test goes ahead.
        switch (steveSide)
        {
            case CubeSide.X:
                if (stevepiece.ArrayPosition.x != grailPiece.ArrayPosition.x)
                {
                    return false;
                }
                break;
            case CubeSide.Y:
                if (stevepiece.ArrayPosition.y != grailPiece.ArrayPosition.y)
                {
                    return false;
                }
                break;
            case CubeSide.Z:
                if (stevepiece.ArrayPosition.z != grailPiece.ArrayPosition.z)
                {
                    return false;
                }
                break;
        }

        m_selection1.Clear();
        m_selection1.AddSelection(SelectPlane(stevepiece.ArrayPosition, steveSide), steveSide);

        m_selection1.FindWalkables(stevepiece);

        bool reachable = m_selection1.IsPieceWalkable(grailPiece);

        m_selection1.Clear();

        return reachable;
    }
    #endregion
    #region Helper methods
    /// <summary>
    /// Insert rotated array.
    /// </summary>
    /// <param name="p_rotatedPieces">P_rotated pieces.</param>
    void InsertArray(TQCubePiece[,] p_rotatedPieces)
    {
        // Infers the slice axis from the coordinate shared by the pieces at [0,0] and [1,1], so
        // the plane must be at least 2×2. Example: from (2,0,0) and to (2,1,1) share x, so piece
        // [i,j] is stored at (2,i,j).
        Vector3 from = p_rotatedPieces[0, 0].ArrayPosition;
        Vector3 to = p_rotatedPieces[1, 1].ArrayPosition;

        // Insert into full array
        for (int i = 0; i < m_cubeSize; i++)
        {
            for (int j = 0; j < m_cubeSize; j++)
            {
                TQCubePiece piece = p_rotatedPieces[i, j];

                if (from.x == to.x)
                {
                    piece.ArrayPosition = new Vector3(from.x, i, j);
                    m_cubePieces[(int)from.x, i, j] = piece;
                }
                if (from.y == to.y)
                {
                    piece.ArrayPosition = new Vector3(i, from.y, j);
                    m_cubePieces[i, (int)from.y, j] = piece;
                }
                if (from.z == to.z)
                {
                    piece.ArrayPosition = new Vector3(i, j, from.z);
                    m_cubePieces[i, j, (int)from.z] = piece;

                }
            }
        }
    }

    // Lock and unlock cube
    public void LockCube(bool p_doLock)
    {
        m_isLocked = p_doLock;
    }

    #endregion


}

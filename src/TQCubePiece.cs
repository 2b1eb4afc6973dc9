/*
 * Represents one block of the cube: it holds up to one tile per face, keyed by the piece's local
 * axis, and lights or darkens itself and its tiles. When a level loads, AddTile creates the tile
 * prefab for the type flags, places it on the outward face and relocates Steve or reports the
 * grail for the matching flags. At play time, hits on the piece are turned into a dominant axis
 * with FindSelectedSide and handed to the owning cube. WorldToLocal maps world axes back to the
 * piece's own axes, so tiles stay found after rotations.
 */
using UnityEngine;
using System.Collections.Generic;

public class TQCubePiece : MonoBehaviour
{
    #region Private data members
    /// <summary>
    /// Owning cube, set by Initialize; touch and Steve selections are forwarded to it.
    /// </summary>
    TQCube m_parentCube;
    /// <summary>
    /// Integer coordinates in the cube's m_cubePieces array, rewritten by the cube after each
    /// rotation.
    /// </summary>
    Vector3 m_arrayPosition;

    /// <summary>
    /// Static and shared by all pieces; the lit copy is made again only when the unlit material changes.
    /// </summary>
    static Material s_sharedMaterialUnlit;
    static Material s_sharedMaterialLit;
    MeshRenderer m_renderer;

    /// <summary>
    /// Keyed by the side the tile was added on, which is a local axis because pieces are not yet
    /// rotated at load; a second tile on the same side replaces the entry.
    /// </summary>
    Dictionary<CubeSide, TQTile> m_tiles;

    #endregion

    #region Properties

    public Vector3 ArrayPosition
    {
        get { return m_arrayPosition; }
        set { m_arrayPosition = value; }
    }

    #endregion

    #region MonoBehaviour methods
    /// <summary>
    /// The lit material is an emissive yellow copy of the unlit one, rebuilt only when the loaded
    /// unlit material differs or no lit copy exists yet.
    /// </summary>
    void Awake()
    {
        m_tiles = new Dictionary<CubeSide, TQTile>();
        Material unlit = Resources.Load("Materials/mat_black") as Material;
        if (unlit == s_sharedMaterialUnlit && s_sharedMaterialLit != null) return;
        s_sharedMaterialUnlit = unlit;
        s_sharedMaterialLit = new Material(s_sharedMaterialUnlit);
        s_sharedMaterialLit.SetColor("_Emission", Color.yellow);
    }

    void Start()
    {
        // The renderer is fetched here, so Highlight depends on Start having run.
        m_renderer = GetComponent<MeshRenderer>();
        m_renderer.material = s_sharedMaterialUnlit;
    }

    void Update()
    {

    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds the tile for the type flags and places it on the given face. A Start flag also moves
    /// the "Steve" object onto this piece, and a Grail flag also reports the tile to the script
    /// controller and to the cube through GrailCreated.
    /// </summary>
    public void AddTile(TQTileType p_type, CubeSide p_side)
    {
        // Instantiate the corresponding tile prefab

        TQTile tile = LoadTileObject(p_type);
        
        // Align the tile to the cube piece
        AlignTile(tile, p_side);

        // Look for start
        if ((p_type & TQTileType.Start) == TQTileType.Start)
        {
            GameObject steve = GameObject.Find("Steve");
            steve.transform.parent = transform;
            steve.transform.rotation = tile.transform.rotation;
            // Matching the tile's rotation first makes Steve's up vector point out of the tile
            // face; that vector then serves as a one-unit local offset.
            steve.transform.localPosition = steve.transform.up;

            TQScriptController.Instance.SetStevePosition(steve);
        }

        if ((p_type & TQTileType.Grail) == TQTileType.Grail)
        {
            TQScriptController.Instance.SetTeabagPosition(tile.gameObject);

            // SendMessageUpwards walks up the parent chain, reaching TQCube.GrailCreated because
            // pieces are parented to the cube.
            SendMessageUpwards("GrailCreated", tile);
        }

        m_tiles[p_side] = tile;

    }

    /// <summary>
    /// Checks the terrain flags in a fixed order (Balloon, Boat, Sleigh, Water, Land, Mountain,
    /// Castle) and instantiates the first match from the world's resource folder. A Grail flag adds
    /// a grail object on top, so Grail must come with a terrain flag.
    /// </summary>
    TQTile LoadTileObject(TQTileType p_type)
    {
        GameObject tileObj = null;

        int worldNr = TQStateTracker.Instance.m_worldNr;

        string worldPath = "World " + worldNr.ToString() + "/";
        string worldObject = "w" + worldNr.ToString() + "_";

        // Load object as asset
        if ((p_type & TQTileType.Balloon) == TQTileType.Balloon)
        {
            tileObj = Instantiate(Resources.Load(worldPath + worldObject + "balloon")) as GameObject;
        }
        else if ((p_type & TQTileType.Boat) == TQTileType.Boat)
        {
            tileObj = Instantiate(Resources.Load(worldPath + worldObject + "boat")) as GameObject;
        }
        else if ((p_type & TQTileType.Sleigh) == TQTileType.Sleigh)
        {
            tileObj = Instantiate(Resources.Load(worldPath + worldObject + "sleigh")) as GameObject;

        }
        else if ((p_type & TQTileType.Water) == TQTileType.Water)
        {
            tileObj = Instantiate(Resources.Load(worldPath + worldObject + "low_level")) as GameObject;
        }
        else if ((p_type & TQTileType.Land) == TQTileType.Land)
        {
            tileObj = Instantiate(Resources.Load(worldPath + worldObject + "mid_land")) as GameObject;

            // Casting Random.value × 3 gives 0, 1 or 2 trees, and 3 only when Random.value is
            // exactly 1. Each tree is scattered within radius 4 on the tile's local XZ plane.
            int numberOfTrees = (int)(Random.value * 3);

            for (int i = 0; i < numberOfTrees; i++)
            {
                Vector2 position = Random.insideUnitCircle * 4;

                GameObject treeObj = Instantiate(Resources.Load(worldPath + worldObject + "tree")) as GameObject;
                treeObj.transform.parent = tileObj.transform;
                treeObj.transform.localPosition = new Vector3(position.x, 0, position.y);
            }
        }
        else if ((p_type & TQTileType.Mountain) == TQTileType.Mountain)
        {
            // Picks mountain1..mountain4: a value of 0.37 gives 37 % 4 = 1, plus 1 = 2, so
            // "mountain2" loads.
            int mountainLevel = ((int)((Random.value * 100.0f) % 4)) + 1;
            tileObj = Instantiate(Resources.Load(worldPath + worldObject + "mountain" + mountainLevel.ToString())) as GameObject;
        }
        else if ((p_type & TQTileType.Castle) == TQTileType.Castle)
        {
            tileObj = Instantiate(Resources.Load(worldPath + worldObject + "castle")) as GameObject;
        }

        if ((p_type & TQTileType.Grail) == TQTileType.Grail)
        {
            string grail = "teabag";
            // Level 25 uses the "grail" prefab; every other level uses "teabag".
            if (TQStateTracker.Instance.m_levelNr == 25)
            {
                grail = "grail";
            }

            GameObject grailObject = Instantiate(Resources.Load(worldPath + worldObject + grail)) as GameObject;
            grailObject.transform.parent = tileObj.transform;

            TQGameController.Instance.SetGrail(grailObject);
        }

        if (tileObj == null)
        {
            Debug.LogError(p_type);
        }
        TQTile tile = tileObj.GetComponent<TQTile>();
        tile.TileType = p_type;

        return tile;
    }

    /// <summary>
    /// Puts the tile on the piece face that points away from the cube's centre, using the sign of
    /// the piece's world position on that axis. Mathf.Sign returns 1 for 0, so a centre-slice piece
    /// gets the positive face. Example: a piece at x = -1 gives dir = -1, an offset of -1.05 ×
    /// extent and a Z rotation of +90.
    /// </summary>
    void AlignTile(TQTile p_tile, CubeSide p_side)
    {
        Vector3 offset = Vector3.zero;
        float dir = 0f;
        float offsetRatio = 1.05f;

        if (p_side == CubeSide.X)
        {
            dir = Mathf.Sign(transform.position.x);
            offset = Vector3.right * offsetRatio * dir * collider.bounds.extents.x;
            p_tile.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90f * dir));
        }
        else if (p_side == CubeSide.Y)
        {
            dir = Mathf.Sign(transform.position.y);
            offset = Vector3.up * offsetRatio * dir * collider.bounds.extents.y;
            if (dir < 0)
            {
                p_tile.transform.localRotation = Quaternion.Euler(new Vector3(180f, 0f, 0f));
            }
        }
        else if (p_side == CubeSide.Z)
        {
            dir = Mathf.Sign(transform.position.z);
            offset = Vector3.forward * offsetRatio * dir * collider.bounds.extents.z;
            p_tile.transform.localRotation = Quaternion.Euler(new Vector3(90f * dir, 0f, 0f));

        }
        else
        {
            Debug.LogError("Error: non explicit CubeSide in TQCubePiece.AlignTile()");
        }

        // Pose and scale are set while the tile has no parent, and parenting comes last, so the
        // world placement is kept.
        p_tile.transform.position = transform.position + offset;
        p_tile.transform.localScale = p_tile.transform.localScale * 0.9f;
        p_tile.transform.parent = transform;
    }

    #endregion

    #region Interface

    /// <summary>
    /// The vector from the hit point to the centre is dominated by the axis of the face that was
    /// hit: for a centre at (1,0,0) and a hit at (1.5,0.2,0.1) it is (-0.5,-0.2,-0.1), which gives
    /// X.
    /// </summary>
    public void OnSelection(Vector3 p_hitPosition)
    {
        Vector3 dir = transform.position - p_hitPosition;
        CubeSide side = FindSelectedSide(dir);

        m_parentCube.HandleMouseDown(m_arrayPosition, side);
    }

    public void OnSteveSelection(Vector3 p_stevePosition)
    {
        Vector3 dir = transform.position - p_stevePosition;
        CubeSide side = FindSelectedSide(dir);

        m_parentCube.HandleSteveSelection(this, side);
    }
    #endregion

    #region Interface methods
    public void Initialize(TQCube p_parentCube, Vector3 p_arrayPosition)
    {
        m_parentCube = p_parentCube;
        m_arrayPosition = p_arrayPosition;
    }

    /// <summary>
    /// Swaps between the two shared materials, so no per-piece material copies are made.
    /// </summary>
    public void Highlight(bool p_doHighlight)
    {
        m_renderer.material = p_doHighlight ? s_sharedMaterialLit : s_sharedMaterialUnlit;
    }

    // Highlight tile on specified cube piece side
    public void HighlightTileOnSide(CubeSide p_side, bool p_doHighlight)
    {
        // Tiles are keyed by local side, so the world side is mapped first; a missing tile is
        // logged, not thrown.
        CubeSide localSide = WorldToLocal(p_side);

        if (m_tiles.ContainsKey(localSide))
        {
            m_tiles[localSide].Highlight(p_doHighlight);
        }
        else
        {
            Debug.LogError("Error! No tile on specified side found!");
        }
    }

    public void DarkenTiles(bool p_doDarken)
    {
        foreach (var elem in m_tiles)
        {
            elem.Value.Darken(p_doDarken);
        }
    }

    /// <summary>
    /// Unlike HighlightTileOnSide, a missing side here throws KeyNotFoundException from the
    /// dictionary indexer.
    /// </summary>
    public TQTileType GetTileTypeOnSide(CubeSide p_side)
    {
        return m_tiles[WorldToLocal(p_side)].TileType;
    }

    // Get the local side matching a world space side
    public CubeSide WorldToLocal(CubeSide p_side)
    {
        // Turns the world axis into the piece's local frame: after a 90° turn about Z, world X
        // becomes local ±Y, which gives Y.
        Vector3 normal = Vector3.zero;

        if (p_side == CubeSide.X)
        {
            normal = Vector3.right;
        }
        else if (p_side == CubeSide.Y)
        {
            normal = Vector3.up;
        }
        else
        {
            normal = Vector3.forward;
        }

        return FindSelectedSide(transform.InverseTransformDirection(normal));
    }

    // Get optimal selection side
    // Get global selection side (for rotation)
    public static CubeSide FindSelectedSide(Vector3 p_direction)
    {
        // Picks the axis of largest magnitude, ignoring sign; ties fall to Z, so (1,1,0) gives Z.
        float x = Mathf.Abs(p_direction.x);
        float y = Mathf.Abs(p_direction.y);
        float z = Mathf.Abs(p_direction.z);

        if (x > y && x > z)
        {
            return CubeSide.X;
        }
        else if (y > x && y > z)
        {
            return CubeSide.Y;
        }
        else
        {
            return CubeSide.Z;
        }

    }

    #endregion
}

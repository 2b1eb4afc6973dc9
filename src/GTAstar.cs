using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// A* search over one face of the cube, where each step costs 1 and the heuristic is Manhattan
/// distance on grid indices.
/// </summary>
public static class GTAstar {

  private class PathNode {
    public float G;
    public float H;
    public Vector3 Position;
    public Vector2 GridPosition;
    public PathNode Parent = null;
    public TQTileType Type;

    public List<PathNode> Neighbours = new List<PathNode>();

    public PathNode() {

    }

    public float F {
      get {
        return G + H;
      }
    }
  }

  /// <summary>
  /// Returns positions from the end back to the start, and an empty list when there is no path.
  /// p_start and p_end must be non-null tiles inside the grid, or CalculatePath fails on a null
  /// node.
  /// </summary>
  public static List<Vector3> FindPath(TQCubePiece[,] p_grid, CubeSide p_side, int p_size, TQCubePiece p_start, TQCubePiece p_end) {
    PathNode start = null;
    PathNode end = null;
    PathNode[,] grid = new PathNode[p_size,p_size];

    for(int i = 0; i < p_size; ++i) {
      for(int j = 0; j < p_size; ++j) {
        TQCubePiece cp = p_grid[i,j];

        // Nodes that are in holes are not created
        if(cp == null) continue;

        // Create the node
        PathNode node = new PathNode();
        node.GridPosition = new Vector2(i,j);
        node.Position = cp.transform.position;
        node.Type = cp.GetTileTypeOnSide(p_side);

        // Append start and end nodes
        if(cp == p_start) {
          start = node;
        }
        if(cp == p_end) {
          end = node;
        }

        // Insert the node
        grid[i,j] = node;
      }
    }

    // Enumerate all grid nodes
    foreach(PathNode node in grid) {
      // Skip any nulls - for holes
      if(node == null)
        continue;

      // Gather the neighbours
      int x = (int) node.GridPosition.x;
      int z = (int) node.GridPosition.y;

      PathNode neighbour;

      // Left
      if(x != 0) {
        // Two tiles connect only when their tile types share a bit, so a move is allowed when any
        // type flag matches.
        if((neighbour = grid[x-1, z]) != null)
          if((neighbour.Type & node.Type) != 0)
            node.Neighbours.Add(neighbour);
      }

      // Right
      if(x != p_size - 1) {
        if((neighbour = grid[x+1, z]) != null)
          if((neighbour.Type & node.Type) != 0)
            node.Neighbours.Add(neighbour);
      }

      // Front
      if(z != 0) {
        if((neighbour = grid[x, z-1]) != null)
          if((neighbour.Type & node.Type) != 0)
            node.Neighbours.Add(neighbour);
      }

      // Back
      if(z != p_size - 1) {
        if((neighbour = grid[x, z+1]) != null)
          if((neighbour.Type & node.Type) != 0)
            node.Neighbours.Add(neighbour);
      }
    }

    return CalculatePath(start, end);
  }

  /// <summary>
  /// Node state (G, H, Parent) lives on the node objects, which FindPath creates fresh on every
  /// call, so nothing carries over between searches.
  /// </summary>
  static private List<Vector3> CalculatePath(PathNode p_start, PathNode p_end) {
    List<PathNode> open = new List<PathNode>();
    List<PathNode> closed = new List<PathNode>();
    List<Vector3> path = new List<Vector3>();

    p_start.G = 0;
    p_start.H = CalculateManhattanH(p_start, p_end);
    open.Add(p_start);

    while(open.Count > 0) {
      // Sort the nodes by their F scores
      open.Sort(delegate(PathNode a, PathNode b) {
        return a.F.CompareTo(b.F);
      });

      // Pop the best one off the stack
      PathNode current = open[0];

      // Check for the goal node
      if(current == p_end) {
        // Break from the loop
        break;
      }

      // If it is not the goal, proceed and put the node in the closed list (no need to use it again)
      open.RemoveAt(0);
      closed.Add(current);

      // Gather all the neighbourse, set f, g, h in one part
      foreach(PathNode node in current.Neighbours) {
        // adapted from wiki for A*
        if(closed.Contains(node)) {
          // Do nothing
          continue;
        }
        else if(!open.Contains(node)) {
          // Discovered a new node
          node.Parent = current;
          node.G = current.G + 1;
          node.H = CalculateManhattanH(node, p_end);

          open.Add(node); // After that can just sort at top of loop
        }
        else if(node.G > current.G + 1) {
          node.Parent = current;
          node.G = current.G + 1;
        }
      }
    }

    // No path was found, return empty
    if(p_end.Parent == null && p_end != p_start) {
      return path;
    }

    // Travel back through nodes from end to start
    for(PathNode current = p_end; current.Parent != null; current = current.Parent) {
      path.Add(current.Position);
    }
    path.Add(p_start.Position);

    return path;
  }

  /// <summary>
  /// Uses grid indices, not world positions. For example, (1,2) to (4,0) gives 3 + 2 = 5.
  /// </summary>
  static private float CalculateManhattanH(PathNode p_current, PathNode p_end) {
    float xdist = Mathf.Abs(p_current.GridPosition.x - p_end.GridPosition.x);
    float ydist = Mathf.Abs(p_current.GridPosition.y - p_end.GridPosition.y);
    return xdist + ydist;
  }
}

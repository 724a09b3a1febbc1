/*
 * Adapts a dungeon Floor to the A* path finder's map interface, with an optional list of extra
 * blocked locations. The grid size comes from the floor's columns and rows.
 */
using System.Linq;
using WelneLio.Graphs;
using BrateVo.DotRike.Game;

namespace InGame 
{
	public class PathFinderMap : AStarPathFinder.IMap
	{
    	private Floor _floor;
    	private Loc[] _obstacleLocations;

    	public PathFinderMap(Floor floor, Loc[] obstacleLocations)
    	{
    	    _floor = floor;
    	    _obstacleLocations = obstacleLocations;
    	}

    	public int Width => _floor.Cols;
    	public int Height => _floor.Rows;

    	public AStarPathFinder.MoveTargetType CanMove(Position fromPos, Position toPos)
    	{
    	    var from = Loc.FromGraphPosition(fromPos);
    	    var to = Loc.FromGraphPosition(toPos);

    	    if (!_floor.CanAdvance(from, to, false)) {
    	        // A refused step onto a wall or water cell is a hard Block. Any other step the
    	        // floor refuses is reported as RoadBlock.
    	        if (_floor.IsWallCell(to) || _floor.IsWaterCell(to)) return AStarPathFinder.MoveTargetType.Block;
    	        return AStarPathFinder.MoveTargetType.RoadBlock;
    	    }

    	    // Listed obstacle cells are checked only after the floor allows the step. A null or
    	    // empty list blocks nothing.
    	    if (_obstacleLocations != null) {
    	        if (_obstacleLocations.Length > 0) {
    	            if (_obstacleLocations.Contains(to)) {
    	                return AStarPathFinder.MoveTargetType.Block;
    	            }
    	        }
    	    }

    	    return AStarPathFinder.MoveTargetType.CanMove;
    	}
    }
}

// Plain stand-in for the A* Pathfinding Project's Seeker, which can't be had here: space is open, so
// every path runs straight from its start to its end and is done at once.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		public bool error;
		public List<Vector3> vectorPath;
	}

	public class Seeker : MonoBehaviour
	{
		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			var path = new Path { vectorPath = new List<Vector3> { start, end } };
			callback(path);
			return path;
		}

		public bool IsDone() => true;
	}
}

/*
 * Builds Delaunay edges, convex hulls and point-in-polygon tests on Grasshopper 2D nodes, and
 * finds the triangle around a query point. DelaunayConnectivity computes the connectivity once,
 * along with a search tree of the nodes and each node's connected neighbors sorted by direction
 * angle. FindNeighbors takes a nearby node, picks the two neighbors whose directions bracket the
 * query's direction, and keeps the first such triangle that passes a barycentric test.
 */
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Geometry.Delaunay;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using Grasshopper;

namespace Opossum2_0_Proto_B
{
	public class Triangulation
	{
		/// <summary>
		/// Every connection listed for node i becomes a line from i to that node, so an edge is
		/// added once for each endpoint that lists the other.
		/// </summary>
		public static List<Line2> GetDelaunay(Node2List nodes)
		{
			List<Line2> DelaunayList = new List<Line2>();

			var consolidated_connections = Solver.Solve_Connectivity(nodes, double.Epsilon, true);

			for (int i = 0; i < nodes.Count; ++i)
			{
				Node2 nd = nodes[i];
				var indices = consolidated_connections.GetConnections(i);
				foreach (int ix in indices)
				{
					Node2 v2 = nodes[ix];
					DelaunayList.Add(new Line2(nd, v2));
				}
			}

			return DelaunayList;
		}


		/// <summary>
		/// Returns the hull nodes in the order of the solver's index list, or null when Compute
		/// reports failure.
		/// </summary>
		public static Node2[] GetConvexHull(Node2List nodes)
		{
			List<int> indicesOut = new List<int>();

			if (Grasshopper.Kernel.Geometry.ConvexHull.Solver.Compute(nodes, indicesOut))
			{
				Node2List foundNodes = new Node2List();

				foreach (var ix in indicesOut)
				{
					foundNodes.Append(nodes[ix]);
				}

				return foundNodes.ToArray();
			}

			return null;
		}

		public static Node2[] GetConvexHull(Node2[] nodesA)
		{
			Node2List nodes = new Node2List();
			nodesA.Select(x => x).ToList().ForEach(x => nodes.Append(x));
			List<int> indicesOut = new List<int>();


			if (Grasshopper.Kernel.Geometry.ConvexHull.Solver.Compute(nodes, indicesOut))
			{
				Debug.WriteLine(string.Format($"MZ Triangulation =>  used: {nodes.Count} nodes"));
				Debug.WriteLine(string.Format($"MZ Triangulation =>  found: {indicesOut.Count} nodes"));

				return indicesOut.Select(ix => nodes[ix]).ToArray();
			}

			return null;
		}

		public static bool PointInsidePoly(Node2 point, Node2[] polyL)
		{
			var polyRegion = new Region2(polyL);
			return polyRegion.Contains(point);
		}

		public struct DelaunayConnectivity
		{
			public Node2List NodeList;
			public Connectivity Connections;
			public List<Dictionary<int, double>> Angles;
			public Node2Tree NodeTree;

			/// <summary>
			/// The cast requires nodes to already be a Node2List. Connections and NodeTree are
			/// built before GetAngles and FindClosestNode use them. Angles gets an empty list first
			/// because a struct constructor must assign every field before it can call an instance
			/// method.
			/// </summary>
			public DelaunayConnectivity(IEnumerable<Node2> nodes)
			{
				NodeList = (Node2List)nodes;
				Connections = Solver.Solve_Connectivity(NodeList, double.Epsilon, true);
				NodeTree = new Node2Tree(NodeList);
				NodeTree.RecreateTree(1.0, false, 1);
				Angles = new List<Dictionary<int, double>>();

				GetAngles();
			}

			public void GetAngles()
			{
				var orderedAngles = new List<Dictionary<int, double>>();
				for (int i=0; i<NodeList.Count; i++)
				{
					var startPoint = NodeList[i];
					var conList = Connections.GetConnections(i);
					var angleDict = new Dictionary<int, double>();

					foreach (var cni in conList)
					{
						var endPoint = NodeList[cni];
						var angle = GetAngleBetweenNodes(startPoint, endPoint);
						angleDict.Add(cni, angle);
					}

					// Sorted ascending by angle. GetNeighborArray reads Keys and Values by
					// position, so it depends on this order.
					var orderedDict = angleDict.OrderBy(x => x.Value)
						.ToDictionary(x => x.Key, x => x.Value);
					orderedAngles.Add(orderedDict);
				}

				Angles = orderedAngles;
				Debug.WriteLine(string.Format($"MZ: Calculated Angles = {Angles.Count}"));
			}

			

			public int FindClosestNode(Node2 searchNode)
			{
				var nodeProximity = new Node2Proximity(searchNode, 0);
				NodeTree.SolveProximity(nodeProximity);

				return nodeProximity.NearestPoint;
			}

			public List<int> FindKClosest(Node2 searchNode, int k)
			{
				var nodeProximity = new Node2Proximity(searchNode, 0, k);
				NodeTree.SolveProximity(nodeProximity);

				return nodeProximity.IndexList;
			}

			public double GetSearchAngle(Node2 searchNode)
			{
				var closestNodeIndex = FindClosestNode(searchNode);
				return GetAngleBetweenNodes(NodeList[closestNodeIndex], searchNode);
			}

			/// <summary>
			/// Measures the direction from A to B clockwise from the +x axis. AngleBetween gives a
			/// signed angle, which becomes 360 minus that angle when B is above A and is negated
			/// otherwise. For example, (0,1) gives 360-90=270 and (0,-1) gives -(-90)=90.
			/// </summary>
			private static double GetAngleBetweenNodes(Node2 nodeA, Node2 nodeB)
			{
				var vec = new Vector(nodeB.x - nodeA.x, nodeB.y - nodeA.y);
				double angle = Vector.AngleBetween(new Vector(1, 0), vec);
				if (nodeB.y > nodeA.y)
				{
					angle = 360 - angle;
				}
				else
				{
					angle *= -1;
				}
				return angle;
			}

			/// <summary>
			/// Tries the closest node first. Otherwise it walks up to 100 nearest nodes in the
			/// order FindKClosest returns them, and if none passes, it returns the last triangle
			/// tried.
			/// </summary>
			public Node2[] FindNeighbors(Node2 searchNode)
			{
				var closestNodeIndex = FindClosestNode(searchNode);
				var neighbors = GetNeighborArray(searchNode, closestNodeIndex, NodeList, Angles);
				var isIn = CheckInside(searchNode, neighbors);
				int maxNeighborDepth = 100;
				if (isIn) return neighbors;

				// Search for secondary neighbors
				var kClosestIndexList = FindKClosest(searchNode, maxNeighborDepth);
				for (int i=0;i<kClosestIndexList.Count;i++)
				{
					neighbors = GetNeighborArray(searchNode, kClosestIndexList[i], NodeList, Angles);
					isIn = CheckInside(searchNode, neighbors);
					if (isIn)
					{
						break;
					}
					if(i == maxNeighborDepth-1)
						Debug.WriteLine(string.Format($"MZ: checked X neighbors and = {isIn}"));
				}

				return neighbors;
			}

			/// <summary>
			/// A point lying on a triangle edge counts as inside, because the comparisons are
			/// inclusive.
			/// </summary>
			private static bool CheckInside(Node2 searchNode, Node2[] neighbors)
			{
				bool isIn = false;
				var baryCoords = Interpolation.BarycentricCoordinates(searchNode, neighbors);
				var l1 = baryCoords[1];
				var l2 = baryCoords[2];
				if (l1 >= 0 && l2 >= 0 && (l1 + l2) <= 1) isIn = true;
				return isIn;
			}

			/// <summary>
			/// neighbors[0] is node cni, while [2] and [1] are the connected nodes whose sorted
			/// angles bracket the search angle from below and above. For example, angles 30, 120
			/// and 250 with a search angle of 100 give 30 and 120. When no pair brackets it, the
			/// last pass takes the first and last angles, so 300 gives 30 and 250.
			/// </summary>
			private static Node2[] GetNeighborArray(Node2 searchNode, int cni, Node2List nl,
				List<Dictionary<int, double>> angles)
			{
				double searchAngle = GetAngleBetweenNodes(nl[cni], searchNode);
				Node2[] neighbors = new Node2[3];
				neighbors[0] = nl[cni];
				// With no connections the loop never runs, and entries 1 and 2 stay null.
				var countConnections = angles[cni].Count;
				for (int i = 0; i < countConnections; ++i)
				{
					if (i < countConnections - 1)
					{
						var a1 = angles[cni].Values.ElementAt(i);
						var a2 = angles[cni].Values.ElementAt(i+1);

						if (a1 < searchAngle && searchAngle < a2)
						{
							neighbors[2] = nl[angles[cni].Keys.ElementAt(i)];
							neighbors[1] = nl[angles[cni].Keys.ElementAt(i + 1)];
							break;
						}
					}
					else
					{
						neighbors[1] = nl[angles[cni].Keys.First()];
						neighbors[2] = nl[angles[cni].Keys.Last()];
					}
				}

				return neighbors;
			}
		}
	}
}

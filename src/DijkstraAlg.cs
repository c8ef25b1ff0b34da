// Shortest paths over a weight matrix (weight 0 = no edge), as the path network asks for them.
public class DijkstraAlg
{
	public class Dijkstra
	{
		// Predecessor of each node on its shortest path from the last source; -1 for the source and unreachable nodes.
		public static int[] path;

		public Dijkstra(ref float[,] graph, int source)
		{
			int n = graph.GetLength(0);
			float[] distance = new float[n];
			bool[] done = new bool[n];
			path = new int[n];
			for (int i = 0; i < n; i++)
			{
				distance[i] = float.MaxValue;
				path[i] = -1;
			}
			distance[source] = 0f;

			while (true)
			{
				int u = -1;
				for (int i = 0; i < n; i++)
				{
					if (!done[i] && distance[i] < float.MaxValue && (u < 0 || distance[i] < distance[u]))
					{
						u = i;
					}
				}
				if (u < 0)
				{
					break;
				}
				done[u] = true;

				for (int v = 0; v < n; v++)
				{
					float weight = graph[u, v];
					if (weight > 0f && !done[v] && distance[u] + weight < distance[v])
					{
						distance[v] = distance[u] + weight;
						path[v] = u;
					}
				}
			}
		}
	}
}

/*
 * Represents one route segment on a spline and answers shortest-route questions across every such
 * segment in the scene. Awake gives each route and its shoot zones ids from one shared static
 * counter and registers the route by id. The first Start, or the first query, sizes two static
 * weight matrices from that counter and fills them by walking the next, tunnel, teleport and shoot
 * zone links. The queries run DijkstraAlg over one matrix and walk its path array back from a
 * target. DestroyThisPath rewrites the route's edges and raises the destroy events, and the
 * remaining methods draw editor gizmos.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ValbezoPath : MonoBehaviour
{
    /// <summary>
    /// DestroyThisPath sets this once and nothing clears it, so the destroy events fire at most
    /// once per route.
    /// </summary>
    private bool bDestroyed = false;

    public delegate void HasBeenDestroyedCallback(ValbezoPath destroyedNode);

    public event HasBeenDestroyedCallback EarlyThisPathHasBeenDestroyed;
    public event HasBeenDestroyedCallback ThisPathHasBeenDestroyed;

    /// <summary>
    /// This event is static, so one subscription hears every route's destruction. It is raised
    /// last, after both instance events.
    /// </summary>
    public static event HasBeenDestroyedCallback APathHasBeenDestroyed;

    public bool Destroyed
    {
        get { return bDestroyed; }
    }

    /// <summary>
    /// The route is marked destroyed before the graph is rewritten, so the rewrite takes its
    /// destroyed branch. Handlers called afterward already see the updated matrices.
    /// </summary>
    public void DestroyThisPath()
    {
        if (!bDestroyed)
        {
            bDestroyed = true;
            UpdateDijstrakGraphForThisPath();
            FireDestroyEvent();
        }
    }

    private void FireDestroyEvent()
    {
        if (EarlyThisPathHasBeenDestroyed != null)
        {
            EarlyThisPathHasBeenDestroyed(this);
        }

        if (ThisPathHasBeenDestroyed != null)
        {
            ThisPathHasBeenDestroyed(this);
        }

        if (APathHasBeenDestroyed != null)
        {
            APathHasBeenDestroyed(this);
        }

    }

    [SerializeField]
    private bool _finishByALadder = false;
    public bool FinishByALadder
    {
        get { return _finishByALadder; }
    }
    [SerializeField]
    private bool _ladderIsShort = false;
    public bool LadderIsShort
    {
        get { return _ladderIsShort; }
    }
    [SerializeField]
    private ValbezoPath[] m_NextPaths;
    public ValbezoPath[] NextPaths
    {
        get { return m_NextPaths; }
        set { m_NextPaths = value; }
    }
    /// <summary>
    /// These links are used only by the teleport matrix, where such an edge weighs this route's
    /// length alone.
    /// </summary>
    [SerializeField]
    public ValbezoPath[] _goToTeleport;
    public ValbezoPath[] GoToTeleport
    {
        get { return _goToTeleport; }
    }
    [SerializeField]
    public ValbezoPath[] _goToTunnel;
    public ValbezoPath[] GoToTunnel
    {
        get { return _goToTunnel; }
    }
    /// <summary>
    /// This extra weight is added to tunnel edges at build time. A 40-long route with the default
    /// 10 gives a tunnel edge of 50.
    /// </summary>
    [SerializeField]
    private float _fakeTunnelLength = 10f;
    [SerializeField]
    private float _tunnelDuration = 5f;
    public float TunnelDuration
    {
        get { return _tunnelDuration; }
    }
    /// <summary>
    /// Shoot zones are leaf targets. Awake numbers them from the same counter as routes, so zones
    /// and routes share one matrix index space.
    /// </summary>
    [SerializeField]
    private DestinationZone[] m_ShootZones;
    public DestinationZone[] ShootZones
    {
        get { return m_ShootZones; }
    }

    /// <summary>
    /// A value of -1 means no id has been assigned yet, and Awake then takes the next counter
    /// value. Any other serialized id is kept and must be below the counter at build time to fit
    /// the matrices.
    /// </summary>
    [SerializeField]
    private int m_DijsktraId = -1;
    /// <summary>
    /// The counter starts at 1, so index 0 is never an id. The query loops stop once an id falls to
    /// 0 or below.
    /// </summary>
    private static int m_IdCounter = 1;
    private BaseSpline.SplineIterator m_iter;
    private UniSplineComponent m_splinecmp;
    /// <summary>
    /// These square matrices are indexed [from, to] and shared by every route. Null means the
    /// matrix has not been built.
    /// </summary>
    private static float[,] m_aDijkstraGraph;
    private static float[,] m_aDijkstraGraphUsingTeleport;
    private bool m_bVisited = false;
    private bool m_bVisitedUsingTeleport = false;
    /// <summary>
    /// This is the multiplier for composite keys, start + MAXPOSSIBLENODE * end. Keys stay distinct
    /// only while ids are below it.
    /// </summary>
    readonly static int MAXPOSSIBLENODE = 1000;
    /// <summary>
    /// Two kinds of key map to a route here. Awake writes plain ids, and the builders write
    /// composite edge keys that map to the edge's end route; for example, start 4 and end 7 give
    /// key 7004.
    /// </summary>
    private static Dictionary<int, ValbezoPath> m_PathsByStartAndEndIndexes;

    /// <summary>
    /// This restarts id numbering and drops the plain matrix and the dictionary. The next Awake
    /// recreates the dictionary, and the next build reallocates both matrices.
    /// </summary>
    public static void ResetDijkstra()
    {
        m_IdCounter = 1;
        m_aDijkstraGraph = null;
        m_PathsByStartAndEndIndexes = null;
    }

    public UniSpline Spline
    {
        get
        {
            // The component is looked up on every read, and null is returned if the GameObject has
            // none. Unlike CheckIterSpline, this never adds a component.
            m_splinecmp = (UniSplineComponent)GetComponent("UniSplineComponent");
            if (m_splinecmp != null)
            {
                return m_splinecmp.Spline;
            }
            return null;
        }
    }

    [SerializeField]
    private float m_SplineWidth = 1f;
    public float SplineWidth
    {
        get { return m_SplineWidth; }
        
    }
    [SerializeField]
    private float m_SplineGizmoDef = 60;



    /// <summary>
    /// The matrices are sized m_IdCounter by m_IdCounter at allocation. Ids handed out after this
    /// call fall outside them until the graph is dropped and rebuilt.
    /// </summary>
    static private void BuildDijkstraGraph()
    {
        // Do it onlyonce for the first use
        if (m_aDijkstraGraph == null)
        {
            m_aDijkstraGraph = new float[m_IdCounter, m_IdCounter];
            m_aDijkstraGraphUsingTeleport = new float[m_IdCounter, m_IdCounter];
        }
        else
        {
            return;
        }

        // Each builder is called on every route found, not only on routes reached by recursion, so
        // unlinked routes still get their edges. All plain edges are written before any teleport
        // edge.
        UnityEngine.Object[] objects = FindSceneObjectsOfType(typeof(ValbezoPath));
        foreach (ValbezoPath cmp in objects)
        {
            CheckChildrenForDijkstra(cmp);
            
        }
        foreach (ValbezoPath cmp in objects)
        {
            CheckChildrenForDijkstraUsingTeleport(cmp);

        }
    }

    static private void DestroyDijkstraGraph()
    {
        m_aDijkstraGraph = null;
        m_aDijkstraGraphUsingTeleport = null;
    }

    /// <summary>
    /// Depth-first fill of the plain graph. An edge weight is the length of the source route, plus
    /// _fakeTunnelLength for tunnel edges. Null links are skipped, and shoot zones are leaves that
    /// are never recursed into. A destroyed route keeps no outgoing edge, as after DestroyThisPath.
    /// Each route edge also registers its end route under the key start + MAXPOSSIBLENODE * end.
    /// </summary>
    private static void CheckChildrenForDijkstra(ValbezoPath CurCmp)
    {
        // The route is marked before the destroyed check, so a destroyed route also counts as
        // visited and is not entered again.
        CurCmp.m_bVisited = true;
        if (CurCmp.bDestroyed)
        {
            return;
        }
        foreach (ValbezoPath NextCmp in CurCmp.m_NextPaths)
        {
            if (NextCmp != null)
            {
                // The weight is the source route's own length, whatever the distance to where the
                // next route starts.
                m_aDijkstraGraph[CurCmp.m_DijsktraId, NextCmp.m_DijsktraId] = CurCmp.Spline.Length;
                m_PathsByStartAndEndIndexes[CurCmp.m_DijsktraId + MAXPOSSIBLENODE * NextCmp.m_DijsktraId] = NextCmp;
                if (!NextCmp.m_bVisited)
                {
                    CheckChildrenForDijkstra(NextCmp);
                }
            }
        }
        foreach (ValbezoPath NextCmp in CurCmp._goToTunnel)
        {
            if (NextCmp != null)
            {
                m_aDijkstraGraph[CurCmp.m_DijsktraId, NextCmp.m_DijsktraId] = CurCmp.Spline.Length + CurCmp._fakeTunnelLength;
                m_PathsByStartAndEndIndexes[CurCmp.m_DijsktraId + MAXPOSSIBLENODE * NextCmp.m_DijsktraId] = NextCmp;
                if (!NextCmp.m_bVisited)
                {
                    CheckChildrenForDijkstra(NextCmp);
                }
            }
        }
        foreach (DestinationZone NextDest in CurCmp.m_ShootZones)
        {
            if (NextDest)
            {
                m_aDijkstraGraph[CurCmp.m_DijsktraId, NextDest.m_DijsktraId] = CurCmp.Spline.Length;
            }
        }
    }

    /// <summary>
    /// Fills the teleport matrix. Teleport edges weigh this route's length, and tunnel edges add
    /// _fakeTunnelLength. Only teleport edges register composite keys here.
    /// </summary>
    private static void CheckChildrenForDijkstraUsingTeleport(ValbezoPath CurCmp)
    {
        CurCmp.m_bVisitedUsingTeleport = true;
        if (CurCmp.bDestroyed)
        {
            return;
        }
        BaseSpline.SplineIterator lastPositionOfPath = CurCmp.Spline.GetReverseIterator();
        lastPositionOfPath.Reset();
        // Only the transform's position is added, so rotation and scale are not applied to this
        // point.
        Vector3 endPathPos = lastPositionOfPath.GetPosition() + CurCmp.transform.position;
        foreach (ValbezoPath NextCmp in CurCmp.m_NextPaths)
        {
            if (NextCmp != null)
            {
                BaseSpline.SplineIterator firstPositionOfPath = NextCmp.Spline.GetIterator();
                firstPositionOfPath.Reset();
                Vector3 startPathPos = firstPositionOfPath.GetPosition() + NextCmp.transform.position;
                // A NextPaths edge adds the straight gap between the two spline points. For
                // example, a 20-long route whose point is 3 units from the next route's point
                // gives a weight of 23.
                m_aDijkstraGraphUsingTeleport[CurCmp.m_DijsktraId, NextCmp.m_DijsktraId] = CurCmp.Spline.Length + Vector3.Distance(endPathPos, startPathPos);
                if (!NextCmp.m_bVisitedUsingTeleport)
                {
                    CheckChildrenForDijkstraUsingTeleport(NextCmp);
                }
            }
        }

        foreach (ValbezoPath NextCmp in CurCmp._goToTeleport)
        {
            if (NextCmp != null)
            {
                m_aDijkstraGraphUsingTeleport[CurCmp.m_DijsktraId, NextCmp.m_DijsktraId] = CurCmp.Spline.Length;
                m_PathsByStartAndEndIndexes[CurCmp.m_DijsktraId + MAXPOSSIBLENODE * NextCmp.m_DijsktraId] = NextCmp;
                if (!NextCmp.m_bVisitedUsingTeleport)
                {
                    CheckChildrenForDijkstraUsingTeleport(NextCmp);
                }
            }
        }

        foreach (ValbezoPath NextCmp in CurCmp._goToTunnel)
        {
            if (NextCmp != null)
            {
                m_aDijkstraGraphUsingTeleport[CurCmp.m_DijsktraId, NextCmp.m_DijsktraId] = CurCmp.Spline.Length + CurCmp._fakeTunnelLength;
                if (!NextCmp.m_bVisitedUsingTeleport)
                {
                    CheckChildrenForDijkstraUsingTeleport(NextCmp);
                }
            }
        }
        foreach (DestinationZone NextDest in CurCmp.m_ShootZones)
        {
            if (NextDest)
            {
                m_aDijkstraGraphUsingTeleport[CurCmp.m_DijsktraId, NextDest.m_DijsktraId] = CurCmp.Spline.Length;
            }
        }
    }

    /// <summary>
    /// Rewrites this node's outgoing edges in both graphs, building them first if they are not
    /// built. A destroyed route gets weight 0, tunnel and teleport edges always get 0. Array entries
    /// must be non-null here, unlike the builders.
    /// </summary>
    private void UpdateDijstrakGraphForThisPath()
    {
        if (m_aDijkstraGraph == null)
        {
            BuildDijkstraGraph();
        }
        // DestroyThisPath calls this after setting bDestroyed, so from there PathDistance is 0.
        float PathDistance;
        if (bDestroyed)
        {
            PathDistance = 0f;
        }
        else
        {
            PathDistance = Spline.Length;
        }

        foreach (ValbezoPath ThisNextPath in m_NextPaths)
        {
            m_aDijkstraGraph[m_DijsktraId, ThisNextPath.m_DijsktraId] = PathDistance;
            if (!ThisNextPath.m_bVisited)
            {
                CheckChildrenForDijkstra(ThisNextPath);
            }
        }
        foreach (ValbezoPath ThisNextPath in _goToTunnel)
        {
            m_aDijkstraGraph[m_DijsktraId, ThisNextPath.m_DijsktraId] = 0f;
            if (!ThisNextPath.m_bVisitedUsingTeleport)
            {
                CheckChildrenForDijkstra(ThisNextPath);
            }
        }
        foreach (DestinationZone ThisDestPath in m_ShootZones)
        {
            m_aDijkstraGraph[m_DijsktraId, ThisDestPath.m_DijsktraId] = PathDistance;
        }




        // The same rewrite is applied to the teleport matrix. NextPaths edges get PathDistance
        // here instead of the length-plus-gap weight the builder gives them.
        foreach (ValbezoPath ThisNextPath in m_NextPaths)
        {
            m_aDijkstraGraphUsingTeleport[m_DijsktraId, ThisNextPath.m_DijsktraId] = PathDistance;
            if (!ThisNextPath.m_bVisitedUsingTeleport)
            {
                CheckChildrenForDijkstraUsingTeleport(ThisNextPath);
            }
        }

        foreach (ValbezoPath ThisNextPath in _goToTeleport)
        {
            m_aDijkstraGraphUsingTeleport[m_DijsktraId, ThisNextPath.m_DijsktraId] = 0f;
            if (!ThisNextPath.m_bVisitedUsingTeleport)
            {
                CheckChildrenForDijkstraUsingTeleport(ThisNextPath);
            }
        }
        foreach (ValbezoPath ThisNextPath in _goToTunnel)
        {
            m_aDijkstraGraphUsingTeleport[m_DijsktraId, ThisNextPath.m_DijsktraId] = 0f;
            if (!ThisNextPath.m_bVisitedUsingTeleport)
            {
                CheckChildrenForDijkstraUsingTeleport(ThisNextPath);
            }
        }
        foreach (DestinationZone ThisDestPath in m_ShootZones)
        {
            m_aDijkstraGraphUsingTeleport[m_DijsktraId, ThisDestPath.m_DijsktraId] = PathDistance;
        }
    }

    /// <summary>
    /// Init runs first so that the dictionary exists for the registration at the end of Awake.
    /// </summary>
    void Awake()
    {
        Init();
        if (m_DijsktraId == -1)
        {
            m_DijsktraId = m_IdCounter;
            m_IdCounter++;
        }

        // A zone is numbered by the first route that lists it, so a zone shared by several routes
        // keeps that one id.
        foreach (DestinationZone ThisDestPath in m_ShootZones)
        {
            if (ThisDestPath && ThisDestPath.m_DijsktraId == -1)
            {
                ThisDestPath.m_DijsktraId = m_IdCounter;
                m_IdCounter++;
            }
        }

        // Registers by plain id for ComputeNextDestination. Composite keys read by
        // GetPathAccessibility are written by the graph builders, once every id is known.
        m_PathsByStartAndEndIndexes[m_DijsktraId] = this;
    }

    /// <summary>
    /// Unity runs Awake on all objects loaded with the scene before any Start, so the first Start
    /// builds with every id assigned. Later Start calls return early because the matrix already
    /// exists.
    /// </summary>
    void Start()
    {
        BuildDijkstraGraph();        
    }

    void OnDestroy()
    {
        // Any route being destroyed drops both shared graphs; the next lookup or DestroyThisPath
        // rebuilds them.
        DestroyDijkstraGraph();
    }

    /// <summary>
    /// The iterator and the dictionary are created only when they are missing, so repeated calls
    /// change nothing.
    /// </summary>
    void Init()
    {
        CheckIterSpline();
        if (m_PathsByStartAndEndIndexes == null )
        {
            m_PathsByStartAndEndIndexes = new Dictionary<int, ValbezoPath>();
        }

    }

    /// <summary>
    /// Adds a UniSplineComponent when none exists and forces the spline into Once wrap mode,
    /// logging an error if it had another mode. This runs only until the iterator exists, so a mode
    /// changed afterward is not corrected.
    /// </summary>
    public void CheckIterSpline()
    {
        if (m_iter == null)
        {
            m_splinecmp = GetComponent<UniSplineComponent>();
            if (m_splinecmp == null)
            {
                m_splinecmp = gameObject.AddComponent<UniSplineComponent>();
            }
            m_iter = m_splinecmp.Spline.GetIterator();
            if (m_splinecmp.Spline.WrapMode != BaseSpline.SplineWrapMode.Once)
            {
                ValbezoDebug.LogError(" Bade Wrap Mode Used ! " + m_splinecmp.Spline.WrapMode + " " + m_splinecmp.ToString());
                m_splinecmp.Spline.WrapMode = BaseSpline.SplineWrapMode.Once;
            }
        }
    }

    /// <summary>
    /// In the route's local space, this draws two lines half of m_SplineWidth either side of the
    /// spline, sampled in m_SplineGizmoDef steps. It then draws the links from this route's end in
    /// world space.
    /// </summary>
    void DrawContour(Color col, bool bDrawChild)
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = col;

        if (m_iter != null)
        {
            if (m_SplineWidth > 0)
            {
                Vector3 TestPos = m_iter.GetPosition();
                Vector3 LeftStartPos = TestPos;
                Vector3 RightStartPos = TestPos;
                // With the default of 60, the loop draws 59 segments, covering offsets from 0 to
                // 59/60 of the length.
                for (int i = 0; i < (m_SplineGizmoDef - 1); i++)
                {
                    if (i == 0)
                    {
                        m_iter.SetOffset(i * m_splinecmp.Spline.Length / m_SplineGizmoDef);
                        TestPos = m_iter.GetPosition();
                        Vector3 startTangent = m_iter.GetTangent();
                        startTangent.y = 0;
                        // Rotating the tangent 90 degrees about the vertical axis gives the
                        // sideways direction.
                        Vector3 sideOffset = (Quaternion.Euler(0f, 90f, 0f) * startTangent.normalized).normalized;
                        sideOffset.y = 0;
                        LeftStartPos = TestPos + sideOffset * m_SplineWidth / 2;
                        RightStartPos = TestPos - sideOffset * m_SplineWidth / 2;
                    }
                    m_iter.SetOffset((i + 1) * m_splinecmp.Spline.Length / m_SplineGizmoDef);
                    Vector3 LeftEndPos = m_iter.GetPosition();
                    Vector3 endTangent = m_iter.GetTangent();
                    Vector3 CrtsideOffset = (Quaternion.Euler(0f, 90f, 0f) * endTangent.normalized).normalized;
                    LeftEndPos += CrtsideOffset * m_SplineWidth / 2;
                    Gizmos.DrawLine(LeftStartPos, LeftEndPos);
                    LeftStartPos = LeftEndPos;

                    // Subtracting the full width from the left end lands half a width on the other
                    // side of the centre.
                    Vector3 RightEndPos = LeftEndPos - CrtsideOffset * m_SplineWidth;
                    Gizmos.DrawLine(RightStartPos, RightEndPos);
                    RightStartPos = RightEndPos;

                    TestPos = RightEndPos;
                }
            }
        }



        // The marker cube size grows with route length up to 1. For example, a 15-long route gives
        // 0.5.
        float distFactor = Mathf.Min(1, (m_splinecmp.Spline.Length / 30.0f));
        BaseSpline.SplineIterator lastPositionOfPath = m_splinecmp.Spline.GetReverseIterator();
        lastPositionOfPath.Reset();
        Vector3 startPos = lastPositionOfPath.GetPosition() + transform.position;
        
        if (bDrawChild)
        {
            // This returns before any link is drawn when NextPaths is unassigned.
            if (m_NextPaths == null)
            {
                ValbezoDebug.LogWarning("NextPath is undefined for " + name);
                return;
            }
            // Link endpoints are computed in world space, so the local matrix is reset to
            // identity.
            Gizmos.matrix = Matrix4x4.identity;
            Gizmos.color = Color.green;
            Gizmos.DrawCube(startPos, Vector3.one * distFactor);

            for (int i = 0; i < m_NextPaths.Length; i++)
            {
                if (m_NextPaths[i] != null)
                {
                    // This ensures the linked route has a spline component before its iterator is
                    // read.
                    m_NextPaths[i].CheckIterSpline();
                    BaseSpline.SplineIterator firstPositionOfPath = m_NextPaths[i].Spline.GetIterator();
                    firstPositionOfPath.Reset();
                    Vector3 endPos = firstPositionOfPath.GetPosition() + m_NextPaths[i].transform.position;
                    Gizmos.color = Color.blue;
                    Gizmos.DrawLine(startPos, endPos);
                    Gizmos.color = Color.blue;
                    Gizmos.DrawCube(endPos, Vector3.one * distFactor);
                }
            }

            for (int i = 0; i < _goToTeleport.Length; i++)
            {
                if (_goToTeleport[i] != null)
                {
                    _goToTeleport[i].CheckIterSpline();
                    BaseSpline.SplineIterator firstPositionOfPath = _goToTeleport[i].Spline.GetIterator();
                    firstPositionOfPath.Reset();
                    Vector3 endPos = firstPositionOfPath.GetPosition() + _goToTeleport[i].transform.position;
                    Gizmos.color = Color.cyan;
                    Gizmos.DrawLine(startPos, endPos);
                    Gizmos.color = Color.cyan;
                    Gizmos.DrawCube(endPos, Vector3.one * distFactor);
                    Gizmos.DrawIcon(endPos, "teleport.png", false);
                }
            }
            for (int i = 0; i < _goToTunnel.Length; i++)
            {
                if (_goToTunnel[i] != null)
                {
                    _goToTunnel[i].CheckIterSpline();
                    BaseSpline.SplineIterator firstPositionOfPath = _goToTunnel[i].Spline.GetIterator();
                    firstPositionOfPath.Reset();
                    Vector3 endPos = firstPositionOfPath.GetPosition() + _goToTunnel[i].transform.position;
                    Gizmos.color = Color.grey;
                    Gizmos.DrawLine(startPos, endPos);
                    Gizmos.color = Color.grey;
                    Gizmos.DrawCube(endPos, Vector3.one * distFactor);
                    Gizmos.DrawIcon(endPos, "TunnelOut.png", false);
                }
            }
            // Zones are drawn at their transform position.
            for (int i = 0; i < m_ShootZones.Length; i++)
            {
                if (m_ShootZones[i] != null)
                {
                    Vector3 endPos = m_ShootZones[i].transform.position;
                    Gizmos.color = Color.red;
                    Gizmos.DrawLine(startPos, endPos);
                    Gizmos.color = Color.red;
                    Gizmos.DrawCube(endPos, Vector3.one * distFactor);
                }
            }
        }
    }

    /// <summary>
    /// Marks the route end with teleport and tunnel-in icons whenever either list is non-empty,
    /// even when the route is not selected.
    /// </summary>
    void OnDrawGizmos()
    {
        CheckIterSpline();

        //Show if this path goes to a teleport
        if ((_goToTeleport.Length != 0) || (_goToTunnel.Length != 0))
        {
            BaseSpline.SplineIterator lastPositionOfPath = m_splinecmp.Spline.GetReverseIterator();
            lastPositionOfPath.Reset();
            Vector3 startPos = lastPositionOfPath.GetPosition() + transform.position;

            if (_goToTeleport.Length != 0)
            Gizmos.DrawIcon(startPos, "teleport.png", false);
            if (_goToTunnel.Length != 0)
                Gizmos.DrawIcon(startPos, "TunnelIn.png", false);
        }
    }

    /// <summary>
    /// Init also creates the dictionary when it is missing. DrawingGizmo is set only for the
    /// duration of the draw.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Init();

        m_splinecmp.Spline.DrawingGizmo = true;
        DrawContour(Color.green, true);
        m_splinecmp.Spline.DrawingGizmo = false;
    }

    /// <summary>
    /// Returns the route one hop from this one toward nDestId, looked up by plain id, or null on a
    /// miss. For example, with routes 1, 3 and 5 chained and asked from 1 for 5: path[5] is 3 and
    /// path[3] is 1, so the loop stops at 3 and route 3 is returned. When path[nDestId] equals this
    /// route's id, this route itself is returned.
    /// </summary>
    public ValbezoPath ComputeNextDestination(int nDestId, bool useTeleportPath)
    {
        if (m_aDijkstraGraph == null)
        {
            BuildDijkstraGraph();
        }
        // The walks below read the static DijkstraAlg.Dijkstra.path, and ourD itself is never
        // read.
        DijkstraAlg.Dijkstra ourD;
        if (useTeleportPath)
        {
            ourD = new DijkstraAlg.Dijkstra(ref m_aDijkstraGraphUsingTeleport, m_DijsktraId);
        }
        else
        {
            ourD = new DijkstraAlg.Dijkstra(ref m_aDijkstraGraph, m_DijsktraId);
        }


        int NextPathId = nDestId;
        if (DijkstraAlg.Dijkstra.path[NextPathId] == m_DijsktraId)
        {
            NextPathId = DijkstraAlg.Dijkstra.path[NextPathId];
        }
        else
        {
            while (NextPathId > 0 && DijkstraAlg.Dijkstra.path[NextPathId] != m_DijsktraId)
            {
                NextPathId = DijkstraAlg.Dijkstra.path[NextPathId];
            }
        }

        ValbezoPath nextinline;
        bool found = m_PathsByStartAndEndIndexes.TryGetValue(NextPathId, out nextinline);
        if (found)
        {
            return nextinline;
        }
        return null;
    }

    /// <summary>
    /// Returns true for this route's own id, or when walking path back from nNodeId finds an entry
    /// equal to this id before the id falls to 0 or below.
    /// </summary>
    public bool IsNodeAccessible(int nNodeId, bool useTeleportPath)
    {
        if (m_aDijkstraGraph == null)
        {
            BuildDijkstraGraph();
        }

        DijkstraAlg.Dijkstra ourD;
        if (useTeleportPath)
        {
            ourD = new DijkstraAlg.Dijkstra(ref m_aDijkstraGraphUsingTeleport, m_DijsktraId);
        }
        else
        {
            ourD = new DijkstraAlg.Dijkstra(ref m_aDijkstraGraph, m_DijsktraId);
        }
        
        if (m_DijsktraId == nNodeId)
        {
            return true;
        }

        int NextPathId = nNodeId;
        while (NextPathId > 0 && DijkstraAlg.Dijkstra.path[NextPathId] != m_DijsktraId)
        {
            NextPathId = DijkstraAlg.Dijkstra.path[NextPathId];
        }
        if (NextPathId > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns this route followed by the routes toward nNodeId, collected from the target
    /// backward. For example, with 1, 3 and 5 chained and asked from 1 for 5: key 3 + 1000*5 gives
    /// route 5, then the final check with key 1 + 1000*3 gives route 3, so the list is this, 5, 3.
    /// </summary>
    public List<ValbezoPath> GetPathAccessibility(int nNodeId, bool useTeleportPath)
    {
        if (m_aDijkstraGraph == null)
        {
            BuildDijkstraGraph();
        }
        ValbezoPath nextPath;
        List<ValbezoPath> lInfoPath = new List<ValbezoPath>();

        
        DijkstraAlg.Dijkstra ourD;
        if (useTeleportPath)
        {
            ourD = new DijkstraAlg.Dijkstra(ref m_aDijkstraGraphUsingTeleport, m_DijsktraId);
        }
        else
        {
            ourD = new DijkstraAlg.Dijkstra(ref m_aDijkstraGraph, m_DijsktraId);
        }
        lInfoPath.Add(this);
        if (m_DijsktraId == nNodeId)
        {
            return lInfoPath;
        }

        int NextPathId = nNodeId;
        while (NextPathId > 0 && DijkstraAlg.Dijkstra.path[NextPathId] != m_DijsktraId)
        {
            // The key is the edge from the predecessor into NextPathId. Edges with no composite
            // key, such as those into shoot zones, add nothing to the list.
            bool found = m_PathsByStartAndEndIndexes.TryGetValue(DijkstraAlg.Dijkstra.path[NextPathId] + MAXPOSSIBLENODE * NextPathId, out nextPath);
            if (found)
            {
                lInfoPath.Add(nextPath);
            }
            NextPathId = DijkstraAlg.Dijkstra.path[NextPathId];
        }
        if (NextPathId > 0)
        {
            //We must check one more time as the next path could be the first one so that all path is accessible
            if (m_PathsByStartAndEndIndexes.TryGetValue(DijkstraAlg.Dijkstra.path[NextPathId] + MAXPOSSIBLENODE * NextPathId, out nextPath) && !lInfoPath.Contains(nextPath))
            {
                lInfoPath.Add(nextPath);
            }
            return lInfoPath;
        }
        // The target is unreachable, so the list, which already holds this route, is emptied.
        lInfoPath.Clear();
        
        return lInfoPath;
    }

    
}

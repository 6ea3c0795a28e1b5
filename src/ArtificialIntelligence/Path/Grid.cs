/*
 * Builds and maintains a 2D grid of path nodes centred on this object. A node is marked blocked
 * when a collider on unwalkableMask overlaps it, and it takes a terrain penalty from the walkable
 * layer under it; a box blur then smooths all penalties. Awake computes the grid size and region
 * table and runs CreateGrid only when StaticSettings.IsThisGameThisBot is set, and the
 * RecreateGrid coroutine can rebuild the grid every 0.1 seconds. In the editor, ticking
 * regenerateGrid makes OnValidate create one trigger box per node under a holder object, and
 * CreateGrid links each trigger to the node at its position so NodeTrigger can block that node at
 * runtime. NodeFromWorldPoint and GetNeighbours read the finished grid.
 */
using Ragdoll.Settings;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace ArtificialIntelligence.Path
{
    internal class Grid : MonoBehaviour
    {
        /// <summary>
        /// When ticked, Awake and OnDrawGizmos set the static StaticSettings.IsThisGameThisBot to
        /// true, a setting shared by everything that reads it.
        /// </summary>
        [SerializeField]
        bool isOverrideStaticSettings;
        /// <summary>
        /// Keeps the RecreateGrid loop running; setting it false ends the coroutine after its
        /// current wait.
        /// </summary>
        internal bool update = true;
        [SerializeField]
        internal bool displayGridGizmos;
        [SerializeField]
        Color From;
        [SerializeField]
        Color To;
        [SerializeField]
        Color unwalkableColor;
        [SerializeField]
        internal bool showHelperGridGizmos;
        [SerializeField]
        Color HelperColor;
        [SerializeField]
        internal LayerMask unwalkableMask;
        [SerializeField]
        internal Vector2 gridWorldSize;
        [SerializeField]
        internal float nodeRadius;
        [SerializeField]
        internal TerrainType[] walkableRegions;
        /// <summary>
        /// Union of every region's terrainMask, built in Awake or OnValidate; the penalty query in
        /// CreateGrid only finds colliders on these layers.
        /// </summary>
        LayerMask walkableMask;
        [SerializeField]
        internal int obstacleProximityPenalty = 10;
        /// <summary>
        /// Maps a layer index to the penalty for ground on that layer. Keys are log2 of each region
        /// mask, so a mask holding only layer 8 (value 256) gives key 8.
        /// </summary>
        Dictionary<int, int> walkableRegionsDictionary = new Dictionary<int, int>();
        /// <summary>
        /// These start at the opposite extremes so the first blurred penalty replaces both;
        /// BlurPenaltyMap widens the range and OnDrawGizmos uses it to colour nodes.
        /// </summary>
        int penaltyMin = int.MaxValue;
        int penaltyMax = int.MinValue;
        [System.Serializable]
        internal class TerrainType
        {
            [SerializeField]
            internal LayerMask terrainMask;
            [SerializeField]
            internal int terrainPenalty;
        }
        /// <summary>
        /// Indexed [column, row] from the bottom-left corner, and filled with new Node objects on
        /// every CreateGrid call.
        /// </summary>
        internal Node[,] grid;
        [SerializeField]
        bool regenerateGrid;
        float nodeDiameter;
        int gridSizeX;
        int gridSizeY;

        internal int MaxSize
        {
            get
            {
                // Total node count, for example 20 columns × 10 rows = 200; it is zero before the
                // sizes are computed.
                return gridSizeX * gridSizeY;
            }
        }

        /// <summary>
        /// Runs whenever Unity validates this component's inspector values, but does work only when
        /// regenerateGrid is ticked.
        /// </summary>
        void OnValidate()
        {
            if(regenerateGrid)
            {
                regenerateGrid = false;
                // With gridWorldSize (20, 10) and nodeRadius 0.5, nodeDiameter is 1 and the grid
                // has 20 columns and 10 rows; each count rounds to the nearest whole node.
                nodeDiameter = nodeRadius * 2;
                //get column count
                gridSizeX = Mathf.RoundToInt(gridWorldSize.x / nodeDiameter);
                //get row count
                gridSizeY = Mathf.RoundToInt(gridWorldSize.y / nodeDiameter);
                //fill walkable regions
                foreach (var region in walkableRegions)
                {
                    walkableMask.value |= region.terrainMask.value;
                    // The indexer overwrites earlier entries, so if two regions share a layer, the
                    // later penalty is kept.
                    walkableRegionsDictionary[(int)Mathf.Log(region.terrainMask.value, 2)] = region.terrainPenalty;
                }
                // The holder must exist first, because CreateTriggers parents every new trigger
                // box to it.
                RecreateHolderForTriggers();
                CreateTriggers();
            }
        }

        /// <summary>
        /// Starts a fresh trigger list and holder. Any existing holder is only renamed and stays in
        /// the scene with its children.
        /// </summary>
        void RecreateHolderForTriggers()
        {
            nodeTriggers.Clear();
            nodeTriggers = new List<NodeTrigger>();
            if(HolderForNodeTriggers != null)
            {
                HolderForNodeTriggers.gameObject.name = "Old! Please Delete this!";
            }
            HolderForNodeTriggers = new GameObject("A_Star Triggers").transform;
            HolderForNodeTriggers.transform.SetParent(transform);
            HolderForNodeTriggers.transform.localPosition = Vector3.zero;
            HolderForNodeTriggers.transform.localRotation = Quaternion.identity;
            HolderForNodeTriggers.transform.localScale = Vector3.one;
            // Puts the holder on the same NodeTrigger layer that CreateTriggers gives each
            // trigger.
            HolderForNodeTriggers.gameObject.layer = LayerMask.NameToLayer("NodeTrigger");
        }


        /// <summary>
        /// The grid is built here only when the global flag is set; otherwise grid stays null and
        /// OnDrawGizmos draws nothing.
        /// </summary>
        void Awake()
        {
            if(isOverrideStaticSettings)
            {
                StaticSettings.IsThisGameThisBot = true;
            }
                //update grid settings
            if (StaticSettings.IsThisGameThisBot)
            {
                nodeDiameter = nodeRadius * 2;
                //get column count
                gridSizeX = Mathf.RoundToInt(gridWorldSize.x / nodeDiameter);
                //get row count
                gridSizeY = Mathf.RoundToInt(gridWorldSize.y / nodeDiameter);
                //fill walkable regions
                foreach (var region in walkableRegions)
                {
                    walkableMask.value |= region.terrainMask.value;
                    // Add throws if two regions resolve to the same layer index, so each layer may
                    // appear in only one region on this path.
                    walkableRegionsDictionary.Add((int)Mathf.Log(region.terrainMask.value, 2), region.terrainPenalty);
                }
                // Runs after the sizes and region table are set, since CreateGrid reads all of
                // them.
                CreateGrid();
            }
        }

        void Start()
        {
            // Disables this object when the flag is off. Awake has already run by this point, so
            // in that case the grid was simply never built.
            this.gameObject.SetActive(StaticSettings.IsThisGameThisBot);
        }

        Coroutine cor;

        /// <summary>
        /// The stored coroutine handle stops a second call from starting a second rebuild loop.
        /// </summary>
        void StartGrid()
        {
            if(cor == null)
                cor = StartCoroutine(RecreateGrid());
        }

        IEnumerator RecreateGrid()
        {
            // Each pass replaces every Node, so values written into older nodes don't carry over.
            // The loop stops once update or the global flag is false.
            while (update && StaticSettings.IsThisGameThisBot)
            {
                CreateGrid();
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Serialized so triggers created in the editor are saved with the scene; CreateGrid
        /// searches this list to link triggers to nodes.
        /// </summary>
        [SerializeField]
        List<NodeTrigger> nodeTriggers = new List<NodeTrigger>();

        [SerializeField]
        Transform HolderForNodeTriggers;

        /// <summary>
        /// Layers whose solid colliders make a NodeTrigger mark its node blocked.
        /// </summary>
        [SerializeField]
        internal LayerMask triggerLayers;

        /// <summary>
        /// Needs nodeDiameter, the grid size and the region table set by Awake. Node (0, 0) is
        /// centred half a node in from the bottom-left corner, for example at (-9.5, -4.5) relative
        /// to this object for a 20 × 10 grid of 1-unit nodes.
        /// </summary>
        internal void CreateGrid()
        {
            //new nodes
            grid = new Node[gridSizeX, gridSizeY];
            //get bottom left corner
            Vector3 WorldBottomLeft = transform.position - Vector3.right * gridWorldSize.x / 2 - Vector3.up * gridWorldSize.y / 2;
            //foreach posX
            for (int x = 0; x < gridSizeX; x++)
            {
                //foreach posY
                for (int y = 0; y < gridSizeY; y++)
                {
                    //get worldpos
                    Vector3 worldPoint = WorldBottomLeft + Vector3.right * (x * nodeDiameter + nodeRadius) + Vector3.up * (y * nodeDiameter + nodeRadius);
                    //--
                    //if point walkable
                    Physics2D.queriesHitTriggers = false;
                    // Triggers are excluded from these queries, so the grid's own trigger boxes
                    // never count as obstacles. A node is blocked if any other collider on
                    // unwalkableMask overlaps a circle of nodeRadius at its centre.
                    bool walkable = !Physics2D.OverlapCircle(worldPoint, nodeRadius, unwalkableMask);
                    //--
                    int movementPenalty = 0;
                    // Only layers in walkableMask can be found here, and the collider found
                    // selects the terrain penalty.
                    RaycastHit2D hit = Physics2D.Raycast(worldPoint + Vector3.back * 50, Vector3.forward, 100, walkableMask);
                    // Restores the shared Physics2D setting so queries elsewhere see triggers
                    // again.
                    Physics2D.queriesHitTriggers = true;
                    // The penalty stays 0 when nothing is hit or the hit layer has no region
                    // entry; otherwise it is that region's terrainPenalty.
                    if (walkableRegionsDictionary != null && walkableRegionsDictionary.Count > 0)
                    {
                        if (hit)
                        {
                            if (hit.collider != null)
                            {
                                if (walkableRegionsDictionary.ContainsKey(hit.collider.gameObject.layer))
                                {
                                    walkableRegionsDictionary.TryGetValue(hit.collider.gameObject.layer, out movementPenalty);
                                }
                            }
                        }
                    }
                    // Blocked nodes also carry the obstacle penalty; for example, terrain 5 plus
                    // the default 10 gives 15 before blurring.
                    if (!walkable)
                    {
                        movementPenalty += obstacleProximityPenalty;
                    }
                    //create node
                    grid[x, y] = new Node(walkable, worldPoint, x, y, movementPenalty);
                    //--
                    if(nodeTriggers != null)
                    {
                        // Positions are compared within Vector2's tolerance; a node centre with
                        // no trigger at its x and y (triggers not regenerated) keeps none.
                        if (nodeTriggers.Count > 0)
                        {
                            //find node
                            var findNode = nodeTriggers.Find((a) => (Vector2)a.transform.position == (Vector2)grid[x, y].worldPosition);
                            // The trigger is re-pointed at the node just built, so its later enter
                            // and exit events change this grid rather than an earlier one.
                            if (findNode != null)
                            {
                                //set current grid
                                findNode.node = grid[x, y];
                                //set node
                                findNode.grid = this;
                            }
                        }
                    }
                }
            }
            //blur penalty
            BlurPenaltyMap(3);
        }

        /// <summary>
        /// Creates one trigger box per node, each a nodeDiameter square at the node centre so the
        /// boxes tile the grid edge to edge. Each box is recorded in nodeTriggers so CreateGrid can
        /// match it by position.
        /// </summary>
        void CreateTriggers()
        {
            Vector3 WorldBottomLeft = transform.position - Vector3.right * gridWorldSize.x / 2 - Vector3.up * gridWorldSize.y / 2;
            for (int posX = 0; posX < gridSizeX; posX++)
            {
                for (int posY = 0; posY < gridSizeY; posY++)
                {
                    Vector3 worldPoint = WorldBottomLeft + Vector3.right * (posX * nodeDiameter + nodeRadius) + Vector3.up * (posY * nodeDiameter + nodeRadius);
                    BoxCollider2D nodeTrigger = new GameObject($"Node Trigger ({posX} {posY})").AddComponent<BoxCollider2D>();
                    nodeTrigger.transform.SetParent(HolderForNodeTriggers);
                    // Sets z to 0; CreateGrid compares only x and y when matching triggers to
                    // nodes.
                    nodeTrigger.gameObject.transform.position = new Vector2(worldPoint.x, worldPoint.y);
                    //reset offset
                    nodeTrigger.offset = Vector2.zero;
                    //set new size
                    nodeTrigger.size = new Vector2(nodeDiameter, nodeDiameter);
                    //set trigger
                    nodeTrigger.isTrigger = true;
                    var nodeTriggerScript = nodeTrigger.gameObject.AddComponent<NodeTrigger>();
                    // Each trigger starts with a grid reference but no node until CreateGrid links
                    // one.
                    nodeTriggerScript.grid = this;
                    nodeTriggers.Add(nodeTriggerScript);
                    //set layer
                    nodeTrigger.gameObject.layer = LayerMask.NameToLayer("NodeTrigger");
                    //set static
                    nodeTrigger.gameObject.isStatic = true;
                    //set static
                    HolderForNodeTriggers.gameObject.isStatic = true;
                    //add rigidbody for detect
                    var rigi = nodeTrigger.gameObject.AddComponent<Rigidbody2D>();
                    // A kinematic body ignores gravity and forces, so the trigger stays at its
                    // node centre.
                    rigi.bodyType = RigidbodyType2D.Kinematic;
                    rigi.useFullKinematicContacts = false;
                    rigi.simulated = true;
                    rigi.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
                    rigi.sleepMode = RigidbodySleepMode2D.StartAwake;
                    rigi.interpolation = RigidbodyInterpolation2D.None;
                    rigi.constraints = RigidbodyConstraints2D.None;
                }
            }
       
        }

        /// <summary>
        /// Separable box blur: a horizontal running sum per row, then a vertical running sum of
        /// those sums, divided by kernelSize squared. blurSize 3 gives a 7 × 7 window of 49 nodes,
        /// and a uniform area of penalty 5 stays 5 (row sum 35, column sum 245, 245 / 49 = 5). It
        /// needs at least kernelExtent + 1 columns and rows, because the first window reads indices
        /// 0 through kernelExtent.
        /// </summary>
        void BlurPenaltyMap(int blurSize)
        {
            //kernel size
            int kernelSize = blurSize * 2 + 1;
            //kernel extent
            int kernelExtent = (kernelSize - 1) / 2;
            //array for horizontal pass
            int[,] horizontalPass = new int[gridSizeX, gridSizeY];
            //array for vertical pass
            int[,] verticalPass = new int[gridSizeX, gridSizeY];
            //for every row
            for (int i = 0; i < gridSizeY; i++)
            {
                //sum the kernel for the first column
                for (int j = -kernelExtent; j <= kernelExtent; j++)
                {
                    // Indices left of the grid clamp to 0, so for extent 3 the first window reads
                    // columns 0, 0, 0, 0, 1, 2, 3, repeating the edge value.
                    int sampleX = Mathf.Clamp(j, 0, kernelExtent);
                    horizontalPass[0, i] += grid[sampleX, i].movementPenalty;
                }
                //slide the kernel along the row
                for (int j = 1; j < gridSizeX; j++)
                {
                    int removeIndex = Mathf.Clamp(j - kernelExtent - 1, 0, gridSizeX);
                    int addIndex = Mathf.Clamp(j + kernelExtent, 0, gridSizeX - 1);
                    // Slides the window one column by subtracting the column that leaves and
                    // adding the one that enters; at j = 1 that removes column 0 and adds column
                    // 4. Clamping repeats the edge columns near either end.
                    horizontalPass[j, i] = horizontalPass[j - 1, i] - grid[removeIndex, i].movementPenalty + grid[addIndex, i].movementPenalty;
                }
            }
            //foreach column
            for (int i = 0; i < gridSizeX; i++)
            {
                //sum the kernel for the first row
                for (int j = -kernelExtent; j <= kernelExtent; j++)
                {
                    int sampleY = Mathf.Clamp(j, 0, kernelExtent);
                    verticalPass[i, 0] += horizontalPass[i, sampleY];
                }
                // Dividing by the whole window area turns the sum into an average, rounded to the
                // nearest integer.
                int blurredPenalty = Mathf.RoundToInt((float)verticalPass[i, 0] / (kernelSize * kernelSize));
                grid[i, 0].movementPenalty = blurredPenalty;
                //foreach row after first row, start with 1
                for (int j = 1; j < gridSizeY; j++)
                {
                    int removeIndex = Mathf.Clamp(j - kernelExtent - 1, 0, gridSizeY);
                    int addIndex = Mathf.Clamp(j + kernelExtent, 0, gridSizeY - 1);
                    verticalPass[i, j] = verticalPass[i, j - 1] - horizontalPass[i, removeIndex] + horizontalPass[i, addIndex];
                    int _blurredPenalty = Mathf.RoundToInt((float)verticalPass[i, j] / (kernelSize * kernelSize));
                    grid[i, j].movementPenalty = _blurredPenalty;
                    // The min and max are kept across rebuilds and set the gizmo colour scale; the
                    // row 0 values assigned above are not included.
                    if (_blurredPenalty > penaltyMax)
                    {
                        penaltyMax = _blurredPenalty;
                    }
                    if (_blurredPenalty < penaltyMin)
                    {
                        penaltyMin = _blurredPenalty;
                    }
                }
            }
        }

        /// <summary>
        /// Returns up to eight surrounding nodes, fewer at the border (three at a corner, five
        /// along an edge). Blocked nodes are included, so callers must check walkable themselves.
        /// </summary>
        internal List<Node> GetNeighbours(Node node)
        {
            List<Node> neighbours = new List<Node>();
            //8 nodes if need diagonal
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    //skip the node itself
                    if (x == 0 && y == 0)
                    {
                        continue;
                    }
                    //set at left, right
                    int checkX = node.gridX + x;
                    //set at up, down
                    int checkY = node.gridY + y;
                    //add new node
                    if (checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY)
                    {
                        //add node
                        neighbours.Add(grid[checkX, checkY]);
                    }
                }
            }
            //result
            return neighbours;
        }

        /// <summary>
        /// The grid is centred on this object's position. Positions outside it clamp to the
        /// nearest edge node.
        /// </summary>
        internal Node NodeFromWorldPoint(Vector3 worldPosition)
        {
            //find neareset node
            float IndexPosX = ((worldPosition.x - transform.position.x + gridWorldSize.x / 2) / gridWorldSize.x);
            float IndexPosY = ((worldPosition.y - transform.position.y + gridWorldSize.y / 2) / gridWorldSize.y);
            IndexPosX = Mathf.Clamp01(IndexPosX);
            IndexPosY = Mathf.Clamp01(IndexPosY);
            // For a 20-unit-wide grid of 20 columns centred at x 0, world x 0 gives fraction 0.5
            // and index RoundToInt(19 × 0.5) = 10, since 9.5 rounds to even. World x 9.9 gives
            // 0.995 and index 19.
            int x = Mathf.RoundToInt((gridSizeX - 1) * IndexPosX);
            int y = Mathf.RoundToInt((gridSizeY - 1) * IndexPosY);
            //result
            return grid[x, y];
        }

        /// <summary>
        /// Holds a cell's indices and centre, used only for drawing the helper grid.
        /// </summary>
        internal class GridHelper
        {
            internal int x;
            internal int y;
            internal Vector3 worldPoint;
            //--
            internal GridHelper(int _x, int _y, Vector3 _worldPoint)
            {
                x = _x;
                y = _y;
                worldPoint = _worldPoint;
            }
        }

        GridHelper[,] gridHelpers;

        /// <summary>
        /// Recomputes nodeDiameter and the grid size from the current inspector values, which also
        /// changes the fields CreateGrid and NodeFromWorldPoint read. With the helper turned off,
        /// the helpers are dropped.
        /// </summary>
        internal void DrawHelper()
        {
            if (showHelperGridGizmos)
            {
                //for helper
                nodeDiameter = nodeRadius * 2;
                //get column count
                gridSizeX = Mathf.RoundToInt(gridWorldSize.x / nodeDiameter);
                //get row count
                gridSizeY = Mathf.RoundToInt(gridWorldSize.y / nodeDiameter);
                //new helpers
                gridHelpers = new GridHelper[gridSizeX, gridSizeY];
                //get bottom left corner
                Vector3 WorldBottomLeft = transform.position - Vector3.right * gridWorldSize.x / 2 - Vector3.up * gridWorldSize.y / 2;
                //foreach posX
                for (int x = 0; x < gridSizeX; x++)
                {
                    //foreach posY
                    for (int y = 0; y < gridSizeY; y++)
                    {
                        //get worldpos
                        Vector3 worldPoint = WorldBottomLeft + Vector3.right * (x * nodeDiameter + nodeRadius) + Vector3.up * (y * nodeDiameter + nodeRadius);
                        //create node helper
                        gridHelpers[x, y] = new GridHelper(x, y, worldPoint);
                    }
                }
            }
            else
            {
                gridHelpers = null;
            }
        }

        void OnDrawGizmos()
        {
            // As in Awake, ticking the override sets the global flag, here on every gizmo draw.
            if(isOverrideStaticSettings)
            {
                StaticSettings.IsThisGameThisBot = true;
            }
            //if not our select
            if (!StaticSettings.IsThisGameThisBot)
            {
                return; 
            }    
            // Outline of the whole grid area, centred on this object.
            Gizmos.DrawWireCube(transform.position, new Vector3(gridWorldSize.x, gridWorldSize.y, 1f));
            //show helper
            DrawHelper();
            //helper grid
            if (gridHelpers != null)
            {
                foreach (GridHelper n in gridHelpers)
                {
                    Gizmos.color = HelperColor;
                    // Shrinking each cube slightly keeps neighbouring outlines from drawing over
                    // one another.
                    Gizmos.DrawWireCube(n.worldPoint, Vector3.one * (nodeDiameter - 0.025f));
                }
            }
            //----------------
            if (grid == null)
                return;
            //----------------
            if(displayGridGizmos)
            {
                // Colour runs from From at penaltyMin to To at penaltyMax, and blocked nodes use
                // unwalkableColor instead. The 0.1 shrink leaves a gap between cubes.
                foreach (var node in grid)
                {
                    //lerp color
                    Gizmos.color = Color.Lerp(From, To, Mathf.InverseLerp(penaltyMin, penaltyMax, node.movementPenalty));
                    //is not walkable, set unwalkable color, else set walkable color
                    Gizmos.color = node.walkable ? Gizmos.color : unwalkableColor;
                    //draw node
                    Gizmos.DrawCube(node.worldPosition, Vector3.one * (nodeDiameter - 0.1f));
                }
            }
        }
    }
}

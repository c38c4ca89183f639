/*
 * Builds a flat, soft-edged ribbon mesh along an ordered list of nodes, with optional square
 * corner patches at chosen nodes, and draws it with a per-instance copy of the assigned material.
 * Awake creates the empty mesh, filter and renderer. RebuildMesh regenerates every vertex, colour,
 * UV, index and normal array from the node list, and DestroyMesh hides the mesh by removing its
 * triangles. Each node's colour sits on the centre line and fades to clear toward the outer edges.
 */
using UnityEngine;
using System.Collections.Generic;


public class OutlineMeshBuilder : MonoBehaviour
{
    private const string TAG = "RangeOutlineMeshBuilder: ";


    // PUBLIC

    public float _MeshWidth = 0.5f;


    // PROTECTED

    [SerializeField]
    protected Material _RangeMaterial;
    protected Mesh _RangeMesh;
    /// <summary>
    /// RebuildMesh(List) stores the caller's list reference, so later edits to that list appear on
    /// the next parameterless RebuildMesh.
    /// </summary>
    protected List<NodeInfo> _Nodes;


    // METHODS

    protected virtual void Awake()
    {
        // A missing material is only logged; the renderer is still created, without a material.
        if( _RangeMaterial == null )
        {
            Debug.LogError( TAG + "RangeMaterial must be specified! Check prefab of: " + gameObject.name );
        }
        else
        {
            _RangeMaterial = new Material( _RangeMaterial ); // Instantiates material to be able to set _Color of it from different instances
        }

        _Nodes = new List<NodeInfo>();

        _RangeMesh = new Mesh();

        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        // Filter and renderer hold this same Mesh object, so later rebuilds show up without
        // reassigning it.
        meshFilter.mesh = _RangeMesh;

        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = this._RangeMaterial;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;
    }

    private void Start ()
    {
    }


    public void RebuildMesh()
    {
        RebuildMeshInternal();
    }


    public void RebuildMesh( List< NodeInfo > newNodes )
    {
        this._Nodes = newNodes;
        RebuildMeshInternal();
    }


    /// <summary>
    /// Vertices and the other arrays stay in place but nothing is drawn; the next RebuildMesh
    /// replaces everything.
    /// </summary>
    public void DestroyMesh()
    {
        int[] triangles = new int[ 0 ];

        _RangeMesh.triangles = triangles;
    }


    protected void RebuildMeshInternal()
    {
        // Make arrays needed
        int nVertices = ( _Nodes.Count - 1 ) * 6;
        // Each segment between neighbouring nodes takes 6 vertices and 12 indices, which make 4
        // triangles. Each node also reserves 4 vertices and 6 indices for a corner patch. Example:
        // 3 nodes give 2*6+3*4 = 24 vertices and 2*12+3*6 = 42 indices.
        int nIndices = ( _Nodes.Count - 1 ) * 2 * 6;

        nVertices += _Nodes.Count * 4;
        nIndices += _Nodes.Count * 6;

        Vector3[] vertices = new Vector3[ nVertices ];
        Color[] vertexColors = new Color[ nVertices ];
        int[] indices = new int[ nIndices ];
        Vector2[] uvs = new Vector2[ nVertices ];
        Vector3[] normals = new Vector3[ nVertices ];

        // Fill arrays with data
        int lastVerticeIndex = -1;
        int lastTrinagleIndex = -1;
        // Segment squareId joins node squareId-1 to node squareId.
        for( int squareId = 1; squareId < _Nodes.Count; squareId++ )
        {
            NodeInfo v1 = _Nodes[ squareId - 1 ];
            NodeInfo v2 = _Nodes[ squareId ];

            // The end node's Width sets the half-width for both ends of the segment; the defaults
            // give 0.5*0.5 = 0.25 on each side of the centre line.
            float width = _MeshWidth * v2.Width;

            int baseIndex = ( squareId - 1 ) * 6;

            // calc normales
            Vector3 v1v2normal = v2.WorldPosition - v1.WorldPosition;
            v1v2normal = v1v2normal.normalized;
            // Turns the direction 90 degrees in the XZ plane, so (1,0,0) becomes (0,0,1). Two
            // nodes at the same position normalize to zero and collapse the segment to a line.
            Vector3 v1v2normalRotate90 = new Vector3( -v1v2normal.z , 0 , v1v2normal.x );


            // Vertices come in three pairs across the ribbon: one edge, the centre line, then the
            // other edge. In each pair the first vertex lies at v1 and the second at v2.
            vertices[ baseIndex ] = v1.WorldPosition - v1v2normalRotate90 * width;
            vertices[ baseIndex + 1 ] = v2.WorldPosition - v1v2normalRotate90 * width;

            vertices[ baseIndex + 2 ] = v1.WorldPosition;
            vertices[ baseIndex + 3 ] = v2.WorldPosition;

            vertices[ baseIndex + 4 ] = v1.WorldPosition + v1v2normalRotate90 * width;
            vertices[ baseIndex + 5 ] = v2.WorldPosition + v1v2normalRotate90 * width;

            // Only the centre vertices carry colour, so the ribbon fades to transparent at both
            // edges and blends from v1's colour to v2's along its length.
            vertexColors[ baseIndex ] = Color.clear;
            vertexColors[ baseIndex + 1 ] = Color.clear;
            vertexColors[ baseIndex + 2 ] = v1.NodeColor;
            vertexColors[ baseIndex + 3 ] = v2.NodeColor;
            vertexColors[ baseIndex + 4 ] = Color.clear;
            vertexColors[ baseIndex + 5 ] = Color.clear;

            // U runs 0 to 1 along the segment and V runs 0, 0.5, 1 across it, stretching the full
            // texture over each segment.
            uvs[ baseIndex ] = new Vector2( 0.0f, 0.0f );
            uvs[ baseIndex + 1 ] = new Vector2( 1.0f, 0.0f );
            uvs[ baseIndex + 2 ] = new Vector2( 0.0f, 0.5f );
            uvs[ baseIndex + 3 ] = new Vector2( 1.0f, 0.5f );
            uvs[ baseIndex + 4 ] = new Vector2( 0.0f, 1.0f );
            uvs[ baseIndex + 5 ] = new Vector2( 1.0f, 1.0f );


            // Two quads per segment, edge-to-centre and centre-to-edge, each split into two
            // triangles along the diagonal from vertex 2 to 1 or from 4 to 3.
            indices[ ( squareId - 1 ) * 12 ] = baseIndex;
            indices[ ( squareId - 1 ) * 12 + 1 ] = baseIndex + 2;
            indices[ ( squareId - 1 ) * 12 + 2 ] = baseIndex + 1;
            indices[ ( squareId - 1 ) * 12 + 3 ] = baseIndex + 2;
            indices[ ( squareId - 1 ) * 12 + 4 ] = baseIndex + 3;
            indices[ ( squareId - 1 ) * 12 + 5 ] = baseIndex + 1;
            indices[ ( squareId - 1 ) * 12 + 6 ] = baseIndex + 2;
            indices[ ( squareId - 1 ) * 12 + 7 ] = baseIndex + 4;
            indices[ ( squareId - 1 ) * 12 + 8 ] = baseIndex + 3;
            indices[ ( squareId - 1 ) * 12 + 9 ] = baseIndex + 4;
            indices[ ( squareId - 1 ) * 12 + 10 ] = baseIndex + 5;
            indices[ ( squareId - 1 ) * 12 + 11 ] = baseIndex + 3;
            
            normals[ baseIndex ] = Vector3.up;
            normals[ baseIndex + 1 ] = Vector3.up;
            normals[ baseIndex + 2 ] = Vector3.up; 
            normals[ baseIndex + 3 ] = Vector3.up;
            normals[ baseIndex + 4 ] = Vector3.up;
            normals[ baseIndex + 5 ] = Vector3.up;

            // After the loop these hold the last used vertex and index positions; the corner block
            // starts right after them.
            lastVerticeIndex = baseIndex + 5;
            lastTrinagleIndex = ( squareId - 1 ) * 12 + 11;
        }

        // Corners use the same width formula as segments, _MeshWidth times the node's Width, but
        // as the full side of a square.
        float cornersWidth = _MeshWidth * 1f;

        // The last node never gets a corner. Its reserved slots, like those of nodes with Corner
        // None, keep zero vertices and indices, which form degenerate triangles that draw nothing.
        for( int cornerId = 0; cornerId < _Nodes.Count - 1; cornerId++ )
        {
            NodeInfo node = _Nodes[ cornerId ];

            if( node.Corner == NodeInfoCorner.None )
            {
                continue;
            }

            float width = cornersWidth * node.Width;

            // Corner slots are indexed by node position, not by the number of corners drawn. With
            // 3 nodes, node 1's patch uses vertices 12+1*4 = 16..19 and indices 24+1*6 = 30..35.
            int baseIndex = lastVerticeIndex + 1 + cornerId * 4;

            // Each case places a width-by-width square in one quadrant around the node along world
            // X and Z. Only the vertex at the node is coloured, so the patch fades outward from
            // it.
            switch( node.Corner )
            {
                case NodeInfoCorner.TopLeft:
                    vertices[ baseIndex ] = node.WorldPosition - Vector3.right * width;
                    vertices[ baseIndex + 1 ] = node.WorldPosition;
                    vertices[ baseIndex + 2 ] = node.WorldPosition - Vector3.right * width + Vector3.forward * width;
                    vertices[ baseIndex + 3 ] = node.WorldPosition + Vector3.forward * width;

                    vertexColors[ baseIndex ] = Color.clear;
                    vertexColors[ baseIndex + 1 ] = node.NodeColor;
                    vertexColors[ baseIndex + 2 ] = Color.clear;
                    vertexColors[ baseIndex + 3 ] = Color.clear;
                    break;

                case NodeInfoCorner.TopRight:
                    vertices[ baseIndex ] = node.WorldPosition;
                    vertices[ baseIndex + 1 ] = node.WorldPosition + Vector3.forward * width;
                    vertices[ baseIndex + 2 ] = node.WorldPosition + Vector3.right * width;
                    vertices[ baseIndex + 3 ] = node.WorldPosition + Vector3.right * width + Vector3.forward * width;

                    vertexColors[ baseIndex ] = node.NodeColor;
                    vertexColors[ baseIndex + 1 ] = Color.clear;
                    vertexColors[ baseIndex + 2 ] = Color.clear;
                    vertexColors[ baseIndex + 3 ] = Color.clear;
                    break;

                case NodeInfoCorner.BottomLeft:
                    vertices[ baseIndex ] = node.WorldPosition - Vector3.right * width - Vector3.forward * width;
                    vertices[ baseIndex + 1 ] = node.WorldPosition - Vector3.forward * width;
                    vertices[ baseIndex + 2 ] = node.WorldPosition - Vector3.right * width;
                    vertices[ baseIndex + 3 ] = node.WorldPosition;

                    vertexColors[ baseIndex ] = Color.clear;
                    vertexColors[ baseIndex + 1 ] = Color.clear;
                    vertexColors[ baseIndex + 2 ] = Color.clear;
                    vertexColors[ baseIndex + 3 ] = node.NodeColor;
                    break;

                case NodeInfoCorner.BottomRight:
                    vertices[ baseIndex ] = node.WorldPosition - Vector3.forward * width;
                    vertices[ baseIndex + 1 ] = node.WorldPosition;
                    vertices[ baseIndex + 2 ] = node.WorldPosition + Vector3.right * width - Vector3.forward * width;
                    vertices[ baseIndex + 3 ] = node.WorldPosition + Vector3.right * width;

                    vertexColors[ baseIndex ] = Color.clear;
                    vertexColors[ baseIndex + 1 ] = node.NodeColor;
                    vertexColors[ baseIndex + 2 ] = Color.clear;
                    vertexColors[ baseIndex + 3 ] = Color.clear;
                    break;
            }

            uvs[ baseIndex ] = new Vector2( 0.0f, 0.0f );
            uvs[ baseIndex + 1 ] = new Vector2( 0.5f, 0.0f );
            uvs[ baseIndex + 2 ] = new Vector2( 0.0f, 0.5f );
            uvs[ baseIndex + 3 ] = new Vector2( 0.5f, 0.5f );

            int baseTriangleIndex = lastTrinagleIndex + 1 + cornerId * 6;

            indices[ baseTriangleIndex ] = baseIndex;
            indices[ baseTriangleIndex + 1 ] = baseIndex + 2;
            indices[ baseTriangleIndex + 2 ] = baseIndex + 1;
            indices[ baseTriangleIndex + 3 ] = baseIndex + 2;
            indices[ baseTriangleIndex + 4 ] = baseIndex + 3;
            indices[ baseTriangleIndex + 5 ] = baseIndex + 1;
            
            normals[ baseIndex ] = Vector3.up;
            normals[ baseIndex + 1 ] = Vector3.up;
            normals[ baseIndex + 2 ] = Vector3.up;
            normals[ baseIndex + 3 ] = Vector3.up;
        }

        // The old data is cleared first, and the vertices are assigned before the triangles, so that
        // at the moment the triangles are set, every index already refers to an existing vertex.
        this._RangeMesh.Clear();
        this._RangeMesh.vertices = vertices;
        this._RangeMesh.colors = vertexColors;
        this._RangeMesh.uv = uvs;
        this._RangeMesh.triangles = indices;
        this._RangeMesh.normals = normals;
    }


    public enum NodeInfoCorner
    {
        None = 0,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }

    public class NodeInfo
    {
        public NodeInfoCorner Corner;
        public Vector3 WorldPosition;
        public float Width = 0.5f;
        public Color NodeColor = Color.black;
    }
}

using UnityEngine;

public class ExtruderBuilder : MonoBehaviour
{
    private Transform xform;
    private Mesh srcMesh;
	private MeshExtrusion.Edge[] precomputedEdges;
    
    public void Awake()
    {
        xform = transform;
    }
    
    public void Start()
    {
        srcMesh = GetComponent<MeshFilter>().sharedMesh;
        
		// Get the edge data from the source mesh only once, and pass it in to every call to 
		// extrude mesh. This gives a big speedup, as the same mesh might be used multiple times.
		precomputedEdges = MeshExtrusion.BuildManifoldEdges(srcMesh);
    }
    
    public void Update()
    {
        Matrix4x4[] matrices = null;
        // A null array after the call means there is no snapshot this frame, so the mesh keeps its
        // last extrusion.
        ExtruderController.SharedInstance.GetSnapshot(ref matrices);
        
        if (matrices != null)
        {
            // Left-multiplying puts each world-space matrix into this object's space, which is
            // where the mesh vertices are.
            Matrix4x4 worldToLocal = xform.worldToLocalMatrix;
            
            // transform the matrices from world space to local space
            for (int i=0; i<matrices.Length; ++i)
                matrices[i] = worldToLocal * matrices[i];
            
            // extrude a mesh based on the world2local matrices
            MeshExtrusion.ExtrudeMesh(srcMesh, GetComponent<MeshFilter>().mesh, matrices, precomputedEdges, true);
        }
    }
}

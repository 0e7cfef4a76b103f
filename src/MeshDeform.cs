using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deforms a cylinder mesh ring by ring, where a ring is every vertex sharing one rounded y value.
/// It keeps a private copy of the mesh so the shared source mesh is never written to.
/// </summary>
public class MeshDeform : MonoBehaviour
{
    public MeshFilter MeshFilter;
    public MeshFilter ReferenceMeshFilter;

    public bool UseMeshCollider;
    public Mesh MeshCopy;

    [HideInInspector]
    public Vector3[] _vertices;

    private Vector3[] _verticesDirectionsNormalized;
    private MeshCollider _meshCollider;
    private Vector3 _positionOffset;
    private Transform _transform;

    public float MinimumDeformedRadius = 0.2f;
    public float RadiusEpsilon = 0.01f;

    public float ColliderUpdateDelay = 0.25f;

    private Vector3[] _ringVerticesToApply;
    private Vector3[] _lastRingVerticesApplied;
    private Vector3[] _initialRingVertices;

    private bool _shouldInitOnEnable;

    public bool RecalculateNormals = false;

    [Header("Transforming Scale Shadow")]
    public Transform ScaleShadowTransform;
    public float MaxVertexRadius = .981f;
    public float MinVertexRadius = .1f;
    public float MaxShadowScale = 1f;
    private Vector3 _newScaleShadow = new Vector3(1, 1, 1);

    [Header("Runtime")]
    public Mesh InitialMesh;
    public bool DidInit;

    private bool[] _deformedRingIndices;
    private Vector3[] _reusedOnePerRingVertices;

    /// <summary>
    /// Built by CopyInitialMeshToMeshCopy. Ring order follows the first vertex met at each rounded
    /// y, not the height order.
    /// </summary>
    private List<List<int>> RingIndices = new List<List<int>>();
    private Dictionary<int, int> VertexIndexToRingIndex = new Dictionary<int, int>();

    [Header("New 3x")]
    public float DeformMinRadiusSqrToCheck = .1f;

    [Header("Dummy DIsplay RadiusSprite")]
    public Transform DeformDisplayRadiusSpriteTransform;

    [Header("Radius")]
    public float RadiusFactor = 1.05f;



    /// <summary>
    /// Stores the array by reference. ApplyDeform reads it per ring index, so it must hold one
    /// entry per ring before any deform runs.
    /// </summary>
    public void SetTargetVerticesForComparison(Vector3[] v)
    {
        _lastRingVerticesApplied = v;
    }



    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.black;
        Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(DeformMinRadiusSqrToCheck));
    }

    private void Awake()
    {
        _transform = transform;

        if (UseMeshCollider)
        {
            _meshCollider = GetComponent<MeshCollider>();

            if(_meshCollider == null)
            {
                _meshCollider = gameObject.AddComponent<MeshCollider>();
            }
        }

        // Captured in Awake so the copy is always rebuilt from the untouched source mesh, even
        // after sharedMesh has been replaced by MeshCopy.
        InitialMesh = MeshFilter.sharedMesh;
    }

    /// <summary>
    /// Covers an init request made before Awake set InitialMesh. The request is retried here
    /// instead of being lost. A collider update that a disable stopped is started again.
    /// </summary>
    private void OnEnable()
    {
        if(_shouldInitOnEnable)
        {
            Debug.Log("Inited mesh on enable", gameObject);
            CopyInitialMeshToMeshCopy();
        }

        if (_isApplyingNewMeshCollider)
            StartCoroutine(ApplyMeshColliderMesh());
    }

    private void Start()
    {
        _positionOffset = _transform.position;

        // Applies ring vertices that arrived before the rings existed. After this the queue is
        // cleared so they are applied only once.
        if(_ringVerticesToApply != null)
        {
            ApplyDeformationFromRingVertices(_ringVerticesToApply);
            _ringVerticesToApply = null;
        }


    }

    /// <summary>
    /// Rebuilds MeshCopy from InitialMesh and regroups vertices into rings. Any deformation already
    /// made is discarded. If InitialMesh is still null, it only marks the work for OnEnable.
    /// </summary>
    public void CopyInitialMeshToMeshCopy()
    {
        if(InitialMesh == null)
        {
            _shouldInitOnEnable = true;
            return;
        }

        _shouldInitOnEnable = false;
        DidInit = true;
        if (MeshCopy != null)
            Destroy(MeshCopy);
        MeshCopy = new Mesh();

        // The direction per vertex is taken on the XZ plane only. ApplyDeformationFromRingVertices
        // later rescales each vertex along it, so a vertex on the axis gets a zero direction and
        // stays on the axis.
        _vertices = InitialMesh.vertices;
        MeshCopy.vertices = _vertices;

        var vLen = _vertices.Length;
        _verticesDirectionsNormalized = new Vector3[vLen];

        for (int i = 0; i < vLen; ++i)
        {
            var verticeDir = _vertices[i];
            verticeDir.y = 0;
            _verticesDirectionsNormalized[i] = verticeDir.normalized;
        }

        MeshCopy.triangles = InitialMesh.triangles;
        MeshCopy.uv = InitialMesh.uv;
        MeshCopy.normals = InitialMesh.normals;

        Dictionary<float, int> uniqueRingIndices = new Dictionary<float, int>();

        RingIndices.Clear(); //2 dimensional array of ring index containing vertex indices
        VertexIndexToRingIndex.Clear(); //we query a vertex index and recover the ring index it belongs to
        for (int i = 0; i < _vertices.Length; ++i)
        {
            // Two-decimal rounding makes heights such as 0.499 and 0.501 both key to 0.5, so they
            // share a ring. Rings closer than about 0.01 apart would merge.
            var yValue = Mathf.Round(_vertices[i].y * 100f) / 100f; //round, to avoid numerical floating point errors
            var ringIndex = -1;
            if (uniqueRingIndices.ContainsKey(yValue))
            {
                ringIndex = uniqueRingIndices[yValue];
            }
            else
            {
                ringIndex = RingIndices.Count;
                uniqueRingIndices.Add(yValue, ringIndex);

                RingIndices.Add(new List<int>());
            }

            VertexIndexToRingIndex.Add(i, ringIndex);
            RingIndices[ringIndex].Add(i);
        }

        var ringsCount = RingIndices.Count;

        if (_deformedRingIndices == null || //optimization, avoid recreating arrays if we init with the same mesh structure twice
            _deformedRingIndices.Length != ringsCount)
        {
            _deformedRingIndices = new bool[ringsCount];
        }

        if (_reusedOnePerRingVertices == null || //optimization, avoid recreating arrays if we init with the same mesh structure twice
            _reusedOnePerRingVertices.Length != ringsCount)
        {
            _reusedOnePerRingVertices = new Vector3[ringsCount];
        }

        MeshCopy.RecalculateBounds();
        MeshCopy.RecalculateTangents();

        MeshFilter.sharedMesh = MeshCopy;

        if (ReferenceMeshFilter != null)
        {
            ReferenceMeshFilter.sharedMesh = MeshCopy;
        }

        if (UseMeshCollider)
        {
            _meshCollider.sharedMesh = MeshCopy;
        }

        if(ScaleShadowTransform)
        {
            _newScaleShadow.x = _newScaleShadow.y = _newScaleShadow.z = MaxShadowScale;
            ScaleShadowTransform.localScale = _newScaleShadow;
        }

        // One sample per ring is taken from its first vertex. It is the undeformed reference that
        // MaxAbsInitDifference compares against.
        var cachedRingIndicesCount = RingIndices.Count;
        _initialRingVertices = new Vector3[cachedRingIndicesCount];

        for(int i = 0; i < cachedRingIndicesCount; ++i)
        {
            _initialRingVertices[i] = _vertices[RingIndices[i][0]];
        }
    }

    /// <summary>
    /// Simple multiplication instead of radius squaring inside
    /// </summary>
    public bool AreAnyPointsInside(Vector3 spherePos, float rad)
    {
        //raycast performed is local space, so we need to compare vertices from local space, but with a global space sphere position
        spherePos -= _positionOffset;
        var vScale = GameplayManager.Instance.CurrentActiveScale;
        rad *= RadiusFactor;
        var sqrRad = rad * rad;
        var count = _deformedRingIndices.Length;
        for(int i = 0; i < count; ++i)
        {
            var currentRingIndices = RingIndices[i];
            var firstRingIndex = currentRingIndices[0];
            Vector3 firstVert = _vertices[firstRingIndex];
            firstVert.y *= vScale;
            // Checks only the height of the ring's first vertex. This assumes every vertex in a
            // ring shares its y, which holds because rings are grouped by rounded y.
            if(Mathf.Abs(firstVert.y - spherePos.y) > rad) //check first ring index to see if we can aviod checking all other vertices yet
            {
                continue;
            }

            var vertCount = currentRingIndices.Count;
            for(int j = 0; j < vertCount; ++j)
            {
                var vInd = currentRingIndices[j];
                var v = _vertices[vInd];
                v.y *= vScale;
                v = v - spherePos; //no local2world conversion, as this also includes the global spawn position of the object

                if(v.x * v.x + v.y * v.y + v.z * v.z < sqrRad)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private Vector3 lastApplyPosition = Vector3.zero;
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(lastApplyPosition, lastApplyRadius);
    }

    private float lastApplyRadius = 0;

    /// <summary>
    /// Pushes whole rings toward the axis when any of their vertices lies inside the sphere. Each
    /// ring is moved at most once per call. The push is strength curve times multiplier, evaluated
    /// at the first vertex hit. It can also stop carving and take a life when a ring goes too far
    /// past the target.
    /// </summary>
    public void ApplyDeform(Vector3 position, float radius, AnimationCurve strengthCurve, float strengthMultiplier)
    {
        lastApplyRadius = radius * RadiusFactor;
        lastApplyPosition = position;

        radius *= RadiusFactor;

        if (DeformDisplayRadiusSpriteTransform != null)
        {
            DeformDisplayRadiusSpriteTransform.localScale = radius * 2 * Vector3.one;
            DeformDisplayRadiusSpriteTransform.position = position;
        }

        var sqrRadius = radius * radius;
        var minRadiusSqr = MinimumDeformedRadius * MinimumDeformedRadius;

        // Vertices are in local space, while position arrives in world space. Only the translation
        // is removed, so rotation and scale of the object are not accounted for.
        position -= _positionOffset;

        // Clears the once-per-call ring flags. Without this, rings touched by an earlier call
        // would never deform again.
        var cachedRadiusCount = _deformedRingIndices.Length;
        for (int i = 0; i < cachedRadiusCount; ++i)
        {
            _deformedRingIndices[i] = false;
        }

        var cachedVerticesLength = _vertices.Length;

        var _factorFor3X = GameplayManager.Instance.New3XPercentageTooDeep;
        var _hasDeformedTooMuch = false;

        var vScale = GameplayManager.Instance.CurrentActiveScale;

        for (int i = 0; i < cachedVerticesLength; ++i)
        {
            Vector3 v = _vertices[i];
            var diffX = v.x - position.x;
            var diffY = v.y * vScale - position.y;
            var diffZ = v.z - position.z;
            var sqrMag = diffX * diffX + diffY * diffY + diffZ * diffZ;

            if (sqrMag > sqrRadius)
            {
                continue;
            }

            var vertexRingIndex = -1;
            if (VertexIndexToRingIndex.TryGetValue(i, out vertexRingIndex))
            {
                if (!_deformedRingIndices[vertexRingIndex])
                {
                    _deformedRingIndices[vertexRingIndex] = true;

                    // Maps depth into the sphere to the range 0..1. The centre gives 1 and the rim
                    // gives 0. For example, radius 1 and sqrMag 0.36 evaluate the curve at 0.64.
                    float s = strengthCurve.Evaluate((sqrRadius - sqrMag) / sqrRadius) * strengthMultiplier;

                    var currentRingIndices = RingIndices[vertexRingIndex];
                    var vertexCount = currentRingIndices.Count;
                    for(int j = 0; j < vertexCount; ++j)
                    {
                        var currentRingVerticeIndex = currentRingIndices[j];

                        Vector3 v2 = _vertices[currentRingVerticeIndex];

                        float diff2X = 0.0f - v2.x;
                        float diff2Z = 0.0f - v2.z;

                        var sqrMag2 = diff2X * diff2X + diff2Z * diff2Z;

                        // Vertices already within MinimumDeformedRadius of the axis are left
                        // alone. This also avoids dividing by a zero length below.
                        if (sqrMag2 <= minRadiusSqr) //we make sure to not scale vertices closer to the center than defined
                        {
                            continue;
                        }

                        sqrMag2 = 1f / Mathf.Sqrt(sqrMag2); //we want magnitude = 1 so we can only apply the multiplier strength
                        diff2X *= sqrMag2;
                        diff2Z *= sqrMag2;

                        var initialVertexX = v2.x;
                        var initialVertexZ = v2.z;

                        v2.x += diff2X * s;
                        v2.z += diff2Z * s;

                        // If the step would go below the minimum radius plus epsilon, the vertex
                        // is clamped onto the minimum radius along its old direction. For example,
                        // minimum 0.2 and old radius 0.5 give a scale of 0.4.
                        if (v2.x * v2.x + v2.z * v2.z < minRadiusSqr + RadiusEpsilon)
                        {
                            var scale = Mathf.Sqrt(minRadiusSqr / (initialVertexX * initialVertexX + initialVertexZ * initialVertexZ));
                            v2.x = initialVertexX * scale;
                            v2.z = initialVertexZ * scale;

                            if(minRadiusSqr <= 0) //safety check
                            {
                                v2.x = v2.z = 0f;
                            }
                        }

                        _vertices[currentRingVerticeIndex] = v2;

                        // Only the fourth vertex of each ring is used to test for cutting too
                        // deep. Rings with fewer than four vertices are never tested.
                        if(j == 3)
                        {
                            var currentValue = (v2.x * v2.x + v2.z * v2.z);
                            var targetValue = _lastRingVerticesApplied[vertexRingIndex];
                            var targetMag = targetValue.x * targetValue.x + targetValue.z * targetValue.z;

                            // Rings whose target is thinner than the DeformMinRadiusSqrToCheck
                            // threshold are ignored. Otherwise a too-deep cut is when the current
                            // squared radius falls below target squared times the factor.
                            if(targetMag > DeformMinRadiusSqrToCheck &&
                                currentValue < targetMag * _factorFor3X)
                            {
                                _hasDeformedTooMuch = true;
                            }
                        }
                    }
                    
                }
            }
        }

        if(ScaleShadowTransform != null)
        {
            if(RingIndices.Count > 0)
            {
                // Reads the second-last ring, which needs at least two rings. Scale is
                // Lerp(MinVertexRadius, MaxShadowScale, t), where t is the radius remapped from
                // MinVertexRadius..MaxVertexRadius. Lerp clamps t into 0..1.
                var v2 = _vertices[RingIndices[RingIndices.Count-2][0]];
                v2.y = 0;
                var magScale = v2.magnitude;
                var remappedScale = (magScale - MinVertexRadius) / (MaxVertexRadius - MinVertexRadius);
                _newScaleShadow.x = _newScaleShadow.y = _newScaleShadow.z = Mathf.Lerp(MinVertexRadius, MaxShadowScale, remappedScale);
                ScaleShadowTransform.localScale = _newScaleShadow;
            }
        }

        MeshCopy.vertices = _vertices;

        // The collider update is delayed and coalesced. While one update is pending, further
        // deforms only update the visual mesh.
        if(UseMeshCollider && !_isApplyingNewMeshCollider)
        {
            StartCoroutine(ApplyMeshColliderMesh());
        }

        if(_hasDeformedTooMuch)
        {
            // A life is taken at once when the grace time is zero or less. Otherwise it is taken
            // only after carving has lasted longer than the grace time.
            if(GameplayManager.Instance.AllowedCarveTimeWithoutTakingLife <= 0 ||
                (Time.time - GameplayManager.Instance.ModifyingMeshController.TimeStartedCarving > GameplayManager.Instance.AllowedCarveTimeWithoutTakingLife))
            {
                Debug.Log("Did deform too much");
                FindObjectOfType<GameplayUI>().TapHoldUI.Deactivate();
                GameplayManager.Instance.ModifyingMeshController.ForceStopDeforming();
                GameplayManager.Instance.LoseALife();
            }
        }    
    }

    /// <summary>
    /// Indexes this mesh with vertex indices taken from the reference cylinder, so both meshes must
    /// share the same vertex layout. Rings thinner than the reference are replaced by the reference
    /// ring scaled to 95% on XZ.
    /// </summary>
    public void InflateToReference()
    {
        var reference = GameplayManager.Instance.ReferenceCylinderMeshDeform;
        var referenceVertices = reference._vertices;

        var _didDeform = false;
        var ringCount = RingIndices.Count;

        for (int i = 0; i < ringCount; ++i)
        {
            var currentRingIndices = RingIndices[i];
            var firstRingIndex = currentRingIndices[0];
            var firstVert = _vertices[firstRingIndex];
            var firstReferenceVert = reference._vertices[firstRingIndex];
            //check first ring index to see if we can avoid checking all other vertices yet
            if (firstVert.x * firstVert.x + firstVert.z * firstVert.z < firstReferenceVert.x * firstReferenceVert.x + firstReferenceVert.z * firstReferenceVert.z)
            {
                var vertexCount = currentRingIndices.Count;
                for (int j = 0; j < vertexCount; ++j)
                {
                    var vInd = currentRingIndices[j];
                    var v = referenceVertices[vInd];

                    v.x *= .95f;
                    v.z *= .95f;

                    _vertices[vInd] = v;
                    _didDeform = true;
                }
            }
        }

        if(_didDeform)
        {
            MeshCopy.vertices = _vertices;
            if (UseMeshCollider && !_isApplyingNewMeshCollider)
            {
                StartCoroutine(ApplyMeshColliderMesh());
            }
        }
    }

    private bool _isApplyingNewMeshCollider;
    /// <summary>
    /// Uses real time, so the delay also passes while the game is paused or timeScale is zero.
    /// </summary>
    private IEnumerator ApplyMeshColliderMesh()
    {
        _isApplyingNewMeshCollider = true;

        yield return new WaitForSecondsRealtime(ColliderUpdateDelay);
        _meshCollider.sharedMesh = MeshCopy;

        _isApplyingNewMeshCollider = false;
    }

    /// <summary>
    /// Method returns the sum of distances between all vertexes when comparing the current vertices to the current target vertices
    /// If zero is returned, our comparison was perfect, and we finished the level :)
    /// Skips comparison for ring indices 0,1,2 and for the third and second last ring indices, because magnets being added at those spots
    /// would "cancel" the level and we don't want that, it leads to a frustrating player experience
    /// </summary>
    public float EqualityCheck(Vector3[] targetRingVertices, bool shouldReacquireRingVertices = true)
    {
        if(shouldReacquireRingVertices)
        {
            return EqualityCheck(GetRingVertices(), targetRingVertices);
        }

        return EqualityCheck(_reusedOnePerRingVertices, targetRingVertices);
    }

    /// <summary>
    /// Call this method before equality check, so we get the latest ring vertex applied in _reusedOnePerRingVertices
    /// </summary>
    public Vector3[] GetRingVertices()
    {
        var ringIndicesCount = RingIndices.Count;
        for (int i = 0; i < ringIndicesCount; ++i)
        {
            _reusedOnePerRingVertices[i] = _vertices[RingIndices[i][0]];
        }

        return _reusedOnePerRingVertices;
    }

    /// <summary>
    /// Method returns the maximum magnitude of all distances between all vertexes when comparing the current vertices to the current target vertices
    /// Skips comparison for ring indices 0,1,2 and for the third and second last ring indices, because magnets being added at those spots
    /// would "cancel" the level and we don't want that, it leads to a frustrating player experience
    /// </summary>
    public Vector2 MaxAbsInitDifference(Vector3[] targetRingVertices)
    {
        float maxDiff = float.MinValue;
        float initDiff = float.MinValue;

        var cachedVerticesCount = _reusedOnePerRingVertices.Length;
        for(int i = 0; i < cachedVerticesCount; ++i)
        {
            //we skip comparing the first vertex, that has magnet added later on usually
            //we also skip the last two vertices, as magnets are placed there later, directly but at 0,0 position which would mess with MagnitudeDifference
            if (i < 3 || i == cachedVerticesCount - 3 || i == cachedVerticesCount - 2)
            {
                continue;
            }

            var currentDifference = (_reusedOnePerRingVertices[i] - targetRingVertices[i]).sqrMagnitude; //if the current vertex pos are FURTHER away from current vertices, this will be a HIGHER value

            if(currentDifference > maxDiff)
            {
                maxDiff = currentDifference;
                initDiff = (_initialRingVertices[i] - targetRingVertices[i]).sqrMagnitude;
            }
        }

        maxDiff = Mathf.Sqrt(maxDiff);
        initDiff = Mathf.Sqrt(initDiff);
        return new Vector2(maxDiff, initDiff);
    }

    /// <summary>
    /// Returns a value between 0 and 1, where 0 means 0% rings inside, and 1 means 100% rings are inside
    /// </summary>
    public float PercentageOfRingsInside(Vector3[] targetRingVertices)
    {
        float rInside = 0;

        var cachedVerticesCount = _reusedOnePerRingVertices.Length;

        var _factorFor3X = GameplayManager.Instance.New3XPercentageSmaller;

        for (int i = 0; i < cachedVerticesCount; ++i)
        {
            if(i == 1) //for the bottom radius, check value on x the negative, because we have an always inverted mesh making negative radius positive
            {
                if(_reusedOnePerRingVertices[i].x >= targetRingVertices[i].z * _factorFor3X)
                {
                    ++rInside;
                }
            }
            else if(_reusedOnePerRingVertices[i].z >= targetRingVertices[i].z * _factorFor3X) //for all others, positive radius, so check on z axis parameter
            {
                ++rInside;
            }
            
        }

        return rInside / cachedVerticesCount;
    }


    /// <summary>
    /// Returns the max difference (like diameter) between 2 points, one on current ring, another on target ring
    /// </summary>
    public float GetMaxInsideDifference(Vector3[] targetRingVertices)
    {
        float maxDiff = 0;

        var cachedVerticesCount = _reusedOnePerRingVertices.Length;

        for (int i = 0; i < cachedVerticesCount; ++i)
        {
            //we skip comparing the first vertex, that has magnet added later on usually
            //we also skip the last two vertices, as magnets are placed there later, directly but at 0,0 position which would mess with MagnitudeDifference
            if (i < 3 || i == cachedVerticesCount - 3 || i == cachedVerticesCount - 2)
            {
                continue;
            }

            var difference = _reusedOnePerRingVertices[i].z - targetRingVertices[i].z;
            if(difference > 0)
            {
                if(difference > maxDiff)
                {
                    maxDiff = difference;
                }
            }
        }

        return maxDiff;
    }

    /// <summary>
    /// Method returns the sum of distances between all vertexes when comparing the current vertices to the current target vertices
    /// If zero is returned, our comparison was perfect, and we finished the level :)
    /// Skips comparison for ring indices 0,1,2 and for the third and second last ring indices, because magnets being added at those spots
    /// would "cancel" the level and we don't want that, it leads to a frustrating player experience
    /// </summary>
    public static float EqualityCheck(Vector3[] ringVerticesA, Vector3[] ringVerticesB)
    {
        float totalDistance = 0;
        int cachedVerticesCount = ringVerticesA.Length;
        int innerVertexCount = ringVerticesB.Length;
        if (cachedVerticesCount != innerVertexCount)
        {
            Debug.LogError("MeshDeform: Different Ring Index Count at equality check");
        }
        else
        {
            for (int i = 0; i < innerVertexCount; ++i)
            {
                //we skip comparing the first vertex, that has magnet added later on usually
                //we also skip the last two vertices, as magnets are placed there later, directly but at 0,0 position which would mess with MagnitudeDifference
                if (i < 3 || i == cachedVerticesCount - 3 || i == cachedVerticesCount - 2)
                {
                    continue;
                }

                totalDistance += (ringVerticesA[i] - ringVerticesB[i]).magnitude;
            }
        }

        return totalDistance;
    }

    /// <summary>
    /// Applies the meshe vertices based on the ring vertices (only y and radius on ZX plane know for extracting from points, we can recalculate the x,y,z positions of all actual vertices
    /// So we can use the 3d level diagram progress curve for a more detailed curved mesh out of a simple one-per-level depth 2d curve progress demo diagram save format
    /// </summary>
    public bool ApplyDeformationFromRingVertices(Vector3[] ringVertices)
    {
        var _didApplyDeformation = false;

        if (RingIndices.Count == 0) //not initted yet, we need to mark deformation for later call on init / start / enable (pick one, no deformation should occur before the Start() call anyway, so apply from here)
        {
            _ringVerticesToApply = ringVertices;
        }
        else if (ringVertices.Length != RingIndices.Count) //sanity mismatch debug
        {
            Debug.LogError("MeshDeform: Different Ring Index Count at Apply Deformation From Ring Vertices");
        }
        else
        {
            var cachedVerticesCount = RingIndices.Count;
            for(int i = 0; i < cachedVerticesCount; ++i)
            {
                // Each ring is rebuilt as a circle at y, with radius equal to the sample's full
                // distance from (0, y, 0). The sample's direction is ignored, and each vertex
                // keeps its original XZ direction.
                var newDesiredRingCentrePos = new Vector3(0, ringVertices[i].y, 0);
                var newRadius = (ringVertices[i] - newDesiredRingCentrePos).magnitude;

                var cachedRingVerticeIndicesCount = RingIndices[i].Count;
                for (int j = 0; j < cachedRingVerticeIndicesCount; ++j)
                {
                    var ringVerticeIndex = RingIndices[i][j];
                    _vertices[ringVerticeIndex] = newDesiredRingCentrePos + _verticesDirectionsNormalized[ringVerticeIndex] * newRadius;
                }
            }

            MeshCopy.vertices = _vertices;
            if (UseMeshCollider)
            {
                _meshCollider.sharedMesh = MeshCopy;
            }

            // UVs and normals are restored from InitialMesh each time, so shading does not follow
            // the new shape unless RecalculateNormals is set.
            MeshCopy.uv = InitialMesh.uv;

            if(RecalculateNormals)
            {
                MeshCopy.RecalculateNormals();
            }
            else
            {
                MeshCopy.normals = InitialMesh.normals;
            }
            
            MeshCopy.RecalculateBounds();

            _didApplyDeformation = true;
        }

        return _didApplyDeformation;
    }

    /// <summary>
    /// This is the signed volume of the tetrahedron formed by the triangle and the origin. Summed
    /// over a closed mesh, it gives the enclosed volume.
    /// </summary>
    public float SignedVolumeOfTriangle(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        var v321 = p3.x * p2.y * p1.z;
        var v231 = p2.x * p3.y * p1.z;
        var v312 = p3.x * p1.y * p2.z;
        var v132 = p1.x * p3.y * p2.z;
        var v213 = p2.x * p1.y * p3.z;
        var v123 = p1.x * p2.y * p3.z;
        return (1.0f / 6.0f) * (-v321 + v231 + v312 - v132 - v213 + v123);
    }

    public float VolumeOfMesh()
    {
        float volume = 0;
        var myTriangles = MeshCopy.triangles;

        for (int i = 0; i < myTriangles.Length; i += 3)
        {
            var myV1 = _vertices[myTriangles[i]];
            var myV2 = _vertices[myTriangles[i + 1]];
            var myV3 = _vertices[myTriangles[i + 2]];
            volume += SignedVolumeOfTriangle(myV1, myV2, myV3);
        }

        // The absolute value makes the result independent of winding order. It is only meaningful
        // if the mesh is closed.
        return Mathf.Abs(volume);
    }
}

/*
 * Turns a held pointer into clay deformation. While deformation is enabled and the button is held,
 * each frame projects the finger onto a ray along world +Z. It sphere-casts for danger objects,
 * then for the deformable mesh, and applies MeshDeform.ApplyDeform around the resolved hit point.
 * A danger hit costs a life and forces a stop. Releasing the button, disabling detection or a
 * forced stop ends the stroke and reinflates the mesh to its reference during gameplay.
 * _isDeformingMesh keeps the start event and the particle play to once per contact, and
 * GameplayManager's ignore areas can suppress casting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeshController : MonoBehaviour
{
    public MeshDeform MeshDeform;

    [Header("Modifying Mesh")]
    public LayerMask LayerMask;
    public LayerMask DangerCastLayerMask;
    public LayerMask DangerDetectLayerMask;
    
    [Tooltip("Main Raycast will use this value and deform mesh afterwards")]
    public float DeformEnterSphereCastRadius = 0.2f;
    [Tooltip("Second raycast for object detection where deform mesh based on hit.point on front instead from left or right")]
    public float FrontSideDetectionSphereCastRadius = 0.02f;
    
    
    
    [Tooltip("Used for Vertex Distance Checking from raycast hit point, usually same as Deform Enter Sphere Cast Radius")]
    public float DeformRadiusDetection = 0.2f;

    [Tooltip("Strenght value that is closer to X if object is closer to the edge of radius detection and Y if it's in the origin")]
    public AnimationCurve StrenghtCurve;
    public float StrenghtCurveMultiplier;

    public ParticleSystem DeformHitParticle;
    public float DeformHitGOPositionOffsetTowardMesh = 0.25f;
    
    /// <summary>
    /// Set on the first frame a stroke touches mesh vertices, so OnClayDeformStart and the particle
    /// Play fire once per contact rather than every frame.
    /// </summary>
    protected bool _isDeformingMesh;
    public bool _canDeformMesh;
    protected Camera _camera;
    protected Plane _meshZPlane;
    /// <summary>
    /// Set by ForceStopDeforming. It blocks deformation and is cleared only by the release block at
    /// the end of Update, which runs only in GameStateGameplay.
    /// </summary>
    public bool _forceUp;
    
    public SafeEvent OnClayDeformStart = new SafeEvent();
    public SafeEvent OnClayDeformEnd = new SafeEvent();
    
    
    private bool IsButtonDownForCarving = false;

    private void Start()
    {
        if (GameplayManager.Instance == null)
            _camera = Camera.main;
        else
            _camera = GameplayManager.Instance.Camera;
        
        var meshTransform = MeshDeform.transform;
        // This plane passes through the mesh position and is spanned by its up and right axes. It
        // gives the hit point when only the wide cast grazes the mesh.
        _meshZPlane = new Plane(meshTransform.position + meshTransform.up, meshTransform.position + meshTransform.right, meshTransform.position);
    }

    public void ForceStopDeforming()
    {
        _forceUp = true;
    }
    
    [Header("Runtime")]
    public bool CanUpdateInput = true;
    public float TimeStartedCarving = 0f;
    public SafeEvent<Vector2> OnTapDown = new SafeEvent<Vector2>();
    
    private void Update()
    {
        if(!CanUpdateInput)
            return;
        
        if (_canDeformMesh)
        {
            // A press counts only while deformation is enabled, so a press made before
            // EnableMeshDetection(true) never starts carving.
            if (Input.GetMouseButtonDown(0))
            {
                IsButtonDownForCarving = true;
                TimeStartedCarving = Time.time;
                OnTapDown.Invoke(CrossMobileInputUtilities.GetFirstMouseTouchPosition);
            }
        }
        
        if (_canDeformMesh && IsButtonDownForCarving && !_forceUp)
        {
            var fingerPosition = CrossMobileInputUtilities.GetFirstMouseTouchPosition;
            
            //Ignore area check, Edit this if in the future you want to remove this
            bool canRaycast = true;

            if (GameplayManager.Instance.UseEntireScreehAsIgnoreArea)
            {
                canRaycast = false;
            }
            else
            {
                if (GameplayManager.Instance.IsUsingIgnoreArea)
                {
                    // Example: a finger at x = 270 on a 1080-wide screen gives 0.25. With
                    // IgnoreAreaXRange (0.2, 0.4), casting is skipped for this frame.
                    float percentX = fingerPosition.x / Screen.width;

                    var points = GameplayManager.Instance.IgnoreAreaXRange;
                    if (points.x <= percentX && percentX <= points.y)
                    {
                        canRaycast = false;
                    }
                }
            }

            if (canRaycast)
            {
                var position = GameplayManager.Instance.GetFingerVectorScreenSpace(fingerPosition);
                
                var ray = _camera.ScreenPointToRay(position);

                //We move the Ray to where we started because now it starts behind the camera and it throws us false positives 
                ray.origin = ray.origin + ray.direction * (-ray.origin.z / ray.direction.z) - Vector3.forward * 10f;
                // With the direction fixed to +Z, every cast runs straight along Z regardless of
                // camera perspective. Example: an origin at z = -20 with direction z 0.5 moves 40
                // along the ray to z = 0, then back to z = -10.
                ray.direction = Vector3.forward;
                
                bool didHitDanger = false;
                if (Physics.SphereCast(ray, DeformEnterSphereCastRadius, out var raycastHit, 100f, DangerCastLayerMask))
                {
                    // Only the first object hit is tested, so a non-danger object on
                    // DangerCastLayerMask in front of a danger one hides it. The stroke then
                    // continues to the mesh cast.
                    didHitDanger = (DangerDetectLayerMask.value & (1 << raycastHit.collider.gameObject.layer)) > 0;
                }
                
                // This only tints the tap-hold UI before tutorial step 4. It shows danger whenever
                // the cast reaches the reference pot layer.
                if (GameplayManager.Instance.CanUseDangerToolColoring && !TutorialManager.Instance.DidPassStep4)
                {
                    var backRaycast = Physics.SphereCast(ray, DeformEnterSphereCastRadius, out var backHit, 100f, ReferencePotLayerMask);
                    if (backRaycast)
                    {
                        GameplayUI.Instance.TapHoldUI.SetColorToDanger();
                    }
                    else
                    {
                        GameplayUI.Instance.TapHoldUI.SetColorToOK();
                    }
                }
                
                if (didHitDanger)
                {
                    Debug.Log("Did hit spike sphere");

                    FindObjectOfType<GameplayUI>().TapHoldUI.Deactivate();
                    // If the manager's controller is this instance, _forceUp makes the release
                    // block below end the stroke and reinflate the mesh in this same frame.
                    GameplayManager.Instance.ModifyingMeshController.ForceStopDeforming();
                    GameplayManager.Instance.LoseALife();
                }
                else if (Physics.SphereCast(ray, DeformEnterSphereCastRadius, out var hit, 100f, LayerMask))
                {
                    Vector3 hitPoint;
                    // The thin cast tells a frontal hit from a side graze. When it misses, the
                    // wide hit is replaced by where the ray crosses _meshZPlane.
                    var frontRaycast = Physics.SphereCast(ray, FrontSideDetectionSphereCastRadius, out var frontHit, 100f, LayerMask);
                    if (frontRaycast)
                    {
                        hitPoint = frontHit.point;
                    }
                    else
                    {
                        var distance = hit.distance;
                        
                        _meshZPlane.Raycast(ray, out distance);
                        hitPoint = ray.origin + ray.direction * distance;
                    }
                    // When no vertex lies within the radius, the stroke is treated as off the
                    // mesh. In that case OnClayDeformEnd fires every such frame, so listeners see
                    // repeated end calls.
                    if (MeshDeform.AreAnyPointsInside(hitPoint, DeformRadiusDetection))
                    {
                        if (!_isDeformingMesh)
                        {
                            _isDeformingMesh = true;
                            OnClayDeformStart.Invoke();
                            if (DeformHitParticle != null)
                                DeformHitParticle.Play(true);
                        }

                        if (DeformHitParticle != null)
                        {
                            // The normal is flattened to the XZ plane, so the particle sits behind
                            // the hit point, toward the mesh by the offset, and faces outward
                            // horizontally.
                            var hitNormal2D = new Vector3(hit.normal.x, 0f, hit.normal.z);
                            DeformHitParticle.transform.position = hitPoint - hitNormal2D * DeformHitGOPositionOffsetTowardMesh;
                            DeformHitParticle.transform.LookAt(hitPoint + hitNormal2D);
                        }

                        MeshDeform.ApplyDeform(hitPoint, DeformRadiusDetection, StrenghtCurve, StrenghtCurveMultiplier);
                    }
                    else
                    {
                        _isDeformingMesh = false;
                        if (DeformHitParticle != null)
                            DeformHitParticle.Stop(false);
                        
                        OnClayDeformEnd.Invoke();
                    }
                }
                else
                {
                    _isDeformingMesh = false;
                    if (DeformHitParticle != null)
                        DeformHitParticle.Stop(false);
                    
                    OnClayDeformEnd.Invoke();
                }
            }
        }
        
        if (GameLogic.Instance.CurrentState is GameStateGameplay)
        {
            // Because !_canDeformMesh also satisfies this test, while detection is disabled this
            // block runs each gameplay frame, repeating OnClayDeformEnd and InflateToReference.
            if (Input.GetMouseButtonUp(0) || !_canDeformMesh || _forceUp)
            {
                GameplayUI.Instance.TapHoldUI.SetColorToOK();
                IsButtonDownForCarving = false;
                _isDeformingMesh = false;
                if (DeformHitParticle != null)
                    DeformHitParticle.Stop(false);
                
                OnClayDeformEnd.Invoke();

                MeshDeform.InflateToReference();
                _forceUp = false;
            }   
        }
    }

    /// <summary>
    /// Disabling takes effect at once. Enabling runs a coroutine whose body executes synchronously
    /// up to its yield, so the flag is set within this call, and the GameObject must be active for
    /// StartCoroutine.
    /// </summary>
    public void EnableMeshDetection(bool enable)
    {
        if (!enable)
        {
            GameplayUI.Instance.TapHoldUI.SetColorToOK();
            _canDeformMesh = false;
            if (DeformHitParticle != null)
                DeformHitParticle.Stop(false);
            OnClayDeformEnd.Invoke();
        }
        else
        {
            StartCoroutine(CheckFirstClick());
        }
    }

    IEnumerator CheckFirstClick()
    {
        _canDeformMesh = true;
        yield break;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // Both spheres use DeformRadiusDetection around this transform rather than the mesh. The
        // green one is raised 0.05 so the two stay distinguishable.
        Gizmos.DrawWireSphere(transform.position, DeformRadiusDetection);
        
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position + Vector3.up * .05f, DeformRadiusDetection);
    }

    public float GetSurfaceAreaSize()
    {
        // Returns MeshUtilities.GetTotalDistance over the deform ring's vertices, so the value
        // follows the current deformed outline.
        return MeshUtilities.GetTotalDistance(MeshDeform.GetRingVertices());
    }
    
    /// <summary>
    /// Used only by the tutorial tint cast above and never by the deformation itself.
    /// </summary>
    [Header("New Reference Pot")]
    public LayerMask ReferencePotLayerMask;
}

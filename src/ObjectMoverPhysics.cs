using UnityEngine;

/// <summary>
/// Moves a Rigidbody up and down between MinY and MaxY, either along a curve over time or as a
/// constant-speed bounce.
/// </summary>
public class ObjectMoverPhysics : MonoBehaviour
{
    public float MaxY = 1f;
    public float Speed = 1f;
    public float CurrentDirection = 1f;
    public bool UseCurve = true;

    public AnimationCurve Curve = new AnimationCurve();

    private Rigidbody _myRB;

    public float MinY;
    public float StartingTimeOffset;
    public float AccumTime = 0;

    private void OnDrawGizmosSelected()
    {
        var pos = transform.position;
        Debug.DrawLine(pos + Vector3.up * MinY, pos + Vector3.up * MaxY);
    }

    // Start is called before the first frame update
    void Start()
    {
        _myRB = GetComponent<Rigidbody>();
    }

    public void Setup(float minY, float maxY, float speed, float currentDirection)
    {
        MinY = minY;
        MaxY = maxY;
        Speed = speed;
        CurrentDirection = currentDirection;

        if(_myRB == null)
        {
            _myRB = GetComponent<Rigidbody>();
        }

        // Positions the body at once, before the next physics step.
        RefreshPosition();
    }

    private void FixedUpdate()
    {
        RefreshPosition();

        AccumTime += Time.fixedDeltaTime;
    }

    public void RefreshPosition()
    {
        if(UseCurve)
        {
            // The time for a full up-and-down trip. For example, range 2 at speed 1 takes 4
            // seconds. Zero speed or an empty range makes this zero or infinite.
            float cycleDuration = 2 * Mathf.Abs(MaxY - MinY) / Speed; // Total time for a full cycle
            float halfCycleDuration = cycleDuration * 0.5f; // Time for half a cycle

            Vector3 newPosition = _myRB.position;

            // Calculate the current time within the full cycle
            float currentTime = Mathf.Repeat(StartingTimeOffset + AccumTime, cycleDuration);

            // Determine the time within the half cycle
            float halfCycleTime = currentTime <= halfCycleDuration ? currentTime : cycleDuration - currentTime;

            // Normalize the half cycle time to [0, 1]
            float normalizedTime = halfCycleTime / halfCycleDuration;

            // Evaluate the curve at the normalized time
            newPosition.y = Mathf.Lerp(MinY, MaxY, Curve.Evaluate(normalizedTime));

            // Apply the new position
            _myRB.MovePosition(newPosition);

            return;
        }

        Vector3 newPos = _myRB.position;

        float deltaMove = Time.fixedDeltaTime * Speed;
        float targetYpos = newPos.y + deltaMove * CurrentDirection;

        // Check if the target y position is outside the bounds
        if (targetYpos <= MinY)
        {
            targetYpos = MinY;
            CurrentDirection = -CurrentDirection;
        }
        else if (targetYpos >= MaxY)
        {
            targetYpos = MaxY;
            CurrentDirection = -CurrentDirection;
        }

        // Apply the new position
        newPos.y = targetYpos;
        _myRB.MovePosition(newPos);
    }
}

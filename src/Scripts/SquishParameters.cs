using System;

// The values of one Squishy3D.Squish, set in the inspector.
[Serializable]
public class SquishParameters
{
    public float size = 0.2f;
    public float amt = 15f;
    public float turnSpeed = 4f;
}

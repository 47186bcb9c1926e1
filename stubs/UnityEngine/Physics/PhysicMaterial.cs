// Stand-in for UnityEngine's PhysicMaterial (Unity is not available here); friction is not simulated.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }
}

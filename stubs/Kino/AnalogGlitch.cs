// Stand-in for Kino's AnalogGlitch image effect: a component that only has its inherited enabled flag (KinoGlitch is not available here).
using UnityEngine;

namespace Kino
{
    public class AnalogGlitch : MonoBehaviour
    {
    }
}

// Stand-ins for the camera and character assets and the image effect: plain behaviours, since
// the scripts only enable and disable them.
using UnityEngine;

namespace com.ootii.AI.Controllers
{
    public class AdventureController : MonoBehaviour { }
}

namespace com.ootii.Cameras
{
    public class AdventureRig : MonoBehaviour { }
}

public class VehicleCamera : MonoBehaviour { }

public class FxPro : MonoBehaviour { }

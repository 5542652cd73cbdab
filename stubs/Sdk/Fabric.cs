// Stands in for the Fabric/Crashlytics SDK (Fabric.Internal): the start-up components, which do nothing here.
using UnityEngine;

namespace Fabric.Internal
{
    public class FabricInit : MonoBehaviour
    {
    }
}

namespace Fabric.Internal.Crashlytics
{
    public class CrashlyticsInit : MonoBehaviour
    {
    }
}

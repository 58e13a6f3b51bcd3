/*
 * Each view publishes its latest woken instance in a static field, so the copy that runs Awake
 * last wins; EndView and ChanllengeView also carry a child object set from outside.
 */
using UnityEngine;

namespace SnakeBalls
{
    public class EndView : MonoBehaviour
    {
        public static EndView Instance;
        public GameObject promiObj;

        void Awake() => Instance = this;
    }

    public class ChanllengeView : MonoBehaviour
    {
        public static ChanllengeView instance;
        public GameObject noAdGo;

        void Awake() => instance = this;
    }

    public class CloseBannerManager : MonoBehaviour
    {
        public static CloseBannerManager Instance;

        void Awake() => Instance = this;

        public void SetAsLastSibling() => transform.SetAsLastSibling();
    }
}

using UnityEngine;
using UnityEngine.UI;

namespace Delusion.Example
{
    // A Button's inspector-set call to a method of a component on its own object, by name: kept by Instantiate as
    // a scene's persistent call is (the stand-in's runtime listeners are not copied), so prefab buttons work.
    public class PersistentCall : MonoBehaviour
    {
        public string method;

        void Awake() => GetComponent<Button>().onClick.AddListener(() => SendMessage(method));
    }
}

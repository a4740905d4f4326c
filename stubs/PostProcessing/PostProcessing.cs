// Stand-in for the post-processing stack: a profile is an asset, the behaviour on the camera
// holds the profile in use. Nothing is rendered.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject { }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}

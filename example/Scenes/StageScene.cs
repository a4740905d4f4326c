using UnityEngine;

namespace Example
{
    public static class StageScene
    {
        public static void Build(int levelId) { }
    }
}

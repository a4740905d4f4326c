using UnityEngine;

namespace Example
{
    public static class StartMenuScene
    {
        public static void Build() { }
    }
}

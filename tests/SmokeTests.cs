using UnityEngine;
using Xunit;

namespace Tests
{
    public class SmokeTests
    {
        [Fact]
        public void EngineRunsFrames()
        {
            Game.Load("StartMenu");
            Game.Frames(3);
            Assert.Equal(4, Host.frameCount);
        }
    }
}

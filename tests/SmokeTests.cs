using UnityEngine;
using Xunit;

namespace Tests
{
    public class SmokeTests : Game
    {
        [Fact]
        public void Starts()
        {
            Click("StartLevel");
            Frames(100);
            Assert.Equal(UIMenus.GameScreen, UIStateManager.CurrentMenu);
        }

        [Fact]
        public void StartsAgain()
        {
            Click("StartLevel");
            Frames(100);
            Assert.Equal(UIMenus.GameScreen, UIStateManager.CurrentMenu);
        }
    }
}

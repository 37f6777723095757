using UnityEngine;
using UnityStandIn;
using Xunit;

namespace GameTests
{
  public class FullscreenFaderTests : EngineTest
  {
    FullscreenFader NewFader()
    {
      FullscreenFader fader = null;
      Host.Build(() => fader = Make("Fader", typeof(FullscreenFader)).GetComponent<FullscreenFader>());
      Host.Frame();
      return fader;
    }

    [Fact]
    public void FadeToBlackShowsAtOnceAndIsOpaqueAfterItsTime()
    {
      FullscreenFader fader = NewFader();
      Assert.False(fader.renderer.enabled);

      FullscreenFader.FadeToBlack();
      Assert.True(fader.renderer.enabled);
      Host.RunSeconds(FullscreenFader.s_blackFadingTime - 0.1f);
      Assert.InRange(fader.renderer.material.color.a, 0.01f, 0.99f);
      Host.RunSeconds(0.12f);
      Assert.Equal(Color.black, fader.renderer.material.color);

      FullscreenFader.FadeFromBlack();
      Host.RunSeconds(FullscreenFader.s_blackFadingTime + 0.04f);
      Assert.Equal(0f, fader.renderer.material.color.a);
      Assert.False(fader.renderer.enabled);
    }

    [Fact]
    public void ASecondFadeStopsTheFirst()
    {
      FullscreenFader fader = NewFader();
      FullscreenFader.FadeToBlack();
      Host.RunSeconds(0.2f);
      FullscreenFader.FadeToWhite();
      Host.RunSeconds(FullscreenFader.s_whiteFadingTime + 0.04f);
      Assert.Equal(Color.white, fader.renderer.material.color);
    }
  }
}

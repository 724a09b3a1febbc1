using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Toggle = BrateVo.DotRike.Toggle;

namespace DotRike.Tests.UI
{
    /// <summary>
    /// The project's toggle shows its toggle graphics only while on, whether it fades them itself or
    /// tints them with its other graphics.
    /// </summary>
    public class ToggleTests
    {
        // A toggle with one mark that is its toggle graphic and its tint target, set before it wakes as a
        // view's inspector sets it.
        private static Toggle Build(Toggle.TargetGraphicType type, out Image mark)
        {
            Engine.Reset();
            var go = new GameObject("Toggle", typeof(RectTransform));
            go.SetActive(false);
            var toggle = go.AddComponent<Toggle>();
            mark = new GameObject("Mark", typeof(RectTransform)).AddComponent<Image>();
            foreach (var (name, value) in new (string, object)[] { ("_targetGraphicType", type),
                ("_targetGraphics", new List<Graphic> { mark }), ("_toggleGraphics", new List<Graphic> { mark }) })
            {
                typeof(Toggle).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(toggle, value);
            }
            mark.transform.SetParent(toggle.transform, false);
            go.SetActive(true);
            Engine.Frame();
            return toggle;
        }

        [Fact]
        public void AToggleTurnedOffAndOnAgainStillFadesItsMarkAndTellsItsListeners()
        {
            var toggle = Build(Toggle.TargetGraphicType.TargetOnly, out var mark);
            var heard = new List<bool>();
            toggle.onValueChanged.AddListener(heard.Add);
            Assert.Equal(0f, mark.canvasRenderer.GetAlpha());

            toggle.gameObject.SetActive(false);
            toggle.gameObject.SetActive(true);
            toggle.isOn = true;

            Assert.Equal(1f, mark.canvasRenderer.GetAlpha());
            Assert.Equal(new[] { true }, heard);
        }

        [Fact]
        public void ATintedMarkComesBackWhenTheToggleIsOnAgain()
        {
            var toggle = Build(Toggle.TargetGraphicType.IncludeTarget, out var mark);
            toggle.ResetGraphics();
            Assert.Equal(0f, mark.canvasRenderer.GetAlpha());

            toggle.isOn = true;
            toggle.ResetGraphics();

            Assert.Equal(1f, mark.canvasRenderer.GetAlpha());
        }
    }
}

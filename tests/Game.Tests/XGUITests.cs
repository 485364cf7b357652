/*
 * Tests GUI widgets under a cscr_GUIManager: where anchors and size formats draw a child, which
 * button clicks reach a parent's handler, and how dragging sets a slider. Widget builds each
 * control on its own object with a local position and size. A step or a host click drives the
 * frame, and Engine.Drawn or the Receiver's call list shows the result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class XGUITests
{
    /// <summary>
    /// Its handlers are private and are reached only by name, through the message the button sends
    /// up its parent chain.
    /// </summary>
    public class Receiver : MonoBehaviour
    {
        public List<string> calls = new List<string>();
        void PlusButton(string arg) { calls.Add("PlusButton " + arg); }
        void NewGame() { calls.Add("NewGame"); }
    }

    static T Widget<T>(Transform parent, float x, float y, float width, float height) where T : XGUIComponent
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        T widget = go.AddComponent<T>();
        widget.width = width;
        widget.height = height;
        return widget;
    }

    /// <summary>
    /// All rows use the 400 by 200 box at (100, 50). Left/Top adds the offset to the box's
    /// top-left, giving 110 and 70. Middle puts the label's corner at the box centre plus the
    /// offset, 300 - 5 = 295 and 150, and 50 percent sizes give 200 by 100. Right/Bottom starts
    /// from the far edges, 500 - 10 = 490 and 250 - 20 = 230, and 25 percent of the screen gives
    /// 256 by 192.
    /// </summary>
    [Theory]
    [InlineData(HAnchor.Left, VAnchor.Top, SizeFormat.Pixels, 10, 20, 40, 30, 110, 70, 40, 30)]
    [InlineData(HAnchor.Middle, VAnchor.Middle, SizeFormat.Percentages, -5, 0, 50, 50, 295, 150, 200, 100)]
    [InlineData(HAnchor.Right, VAnchor.Bottom, SizeFormat.ScreenPercentages, -10, -20, 25, 25, 490, 230, 256, 192)]
    public void AnchorsAndSizeFormatsPlaceAChildInItsParentAndLowerZDrawsOnTop(HAnchor h, VAnchor v, SizeFormat format,
        float x, float y, float width, float height, float ex, float ey, float ew, float eh)
    {
        Engine.Reset();
        Engine.Build(() =>
        {
            new GameObject("GUI").AddComponent<cscr_GUIManager>();
            // Made first but at z -4, so it draws last.
            XBox popup = Widget<XBox>(null, 0, 0, 10, 10);
            popup.transform.position = new Vector3(0, 0, -4);
            XBox box = Widget<XBox>(null, 100, 50, 400, 200);
            XLabel label = Widget<XLabel>(box.transform, x, y, width, height);
            label.hAnchor = h;
            label.vAnchor = v;
            label.sizeFormat = format;
        });
        Engine.Step(0.02f);

        Assert.Equal(new[] { "Box " + new Rect(100, 50, 400, 200), "Label " + new Rect(ex, ey, ew, eh), "Box " + new Rect(0, 0, 10, 10) },
            Engine.Drawn.Select(d => d.ToString()));
    }

    [Theory]
    [InlineData("PlusButton", "0", true, "PlusButton 0")]
    [InlineData("NewGame", "", true, "NewGame")]
    [InlineData("PlusButton", "0", false, null)]
    public void AClickSendsTheMessageUpwardsOnlyWhileEnabled(string message, string argument, bool enabled, string expected)
    {
        Engine.Reset();
        Receiver receiver = null;
        XButton button = null;
        Engine.Build(() =>
        {
            new GameObject("GUI").AddComponent<cscr_GUIManager>();
            receiver = new GameObject("Screen").AddComponent<Receiver>();
            button = Widget<XButton>(receiver.transform, 100, 100, 80, 40);
            button.str_message = message;
            button.str_argument = argument;
        });
        button.enabled = enabled;
        // Cleared first so the check below shows that the click itself set it; it stays false
        // while the button is disabled.
        cscr_Flags.MouseOverGUI = false;

        Rect rect = button.GetPosition();
        Host.Program.Click(rect.center.x, rect.center.y);

        Assert.Equal(expected == null ? new string[0] : new[] { expected }, receiver.calls);
        Assert.Equal(enabled, cscr_Flags.MouseOverGUI);
    }

    /// <summary>
    /// The slider spans x 100 to 300 and starts at 0.5. A press at 150 grabs it, and releasing at
    /// 180 gives (180 - 100) / 200 = 0.4. With six segments that becomes 2/6; with none it stays
    /// 0.4. Releasing at 400 clamps to 1. A press at 50, outside the slider, leaves the value at
    /// 0.5.
    /// </summary>
    [Theory]
    [InlineData(6, 150, 180, 2f / 6)]
    [InlineData(0, 150, 180, 0.4f)]
    [InlineData(6, 150, 400, 1f)]
    [InlineData(6, 50, 180, 0.5f)]
    public void DraggingMovesTheSliderInSegmentSteps(int segments, float from, float to, float expected)
    {
        Engine.Reset();
        XSlider slider = null;
        Engine.Build(() =>
        {
            new GameObject("GUI").AddComponent<cscr_GUIManager>();
            slider = Widget<XSlider>(null, 100, 100, 200, 20);
            slider.segments = segments;
            slider.flt_Slider = 0.5f;
        });

        InputDevice.MoveMouse(from, 110);
        InputDevice.PressMouse(0);
        Engine.Step(0.02f);
        InputDevice.MoveMouse(to, 110);
        Engine.Step(0.02f);
        InputDevice.ReleaseMouse(0);
        Engine.Step(0.02f);

        Assert.Equal(expected, slider.flt_Slider, 4);
    }
}

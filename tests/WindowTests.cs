/*
 * Drives the launcher's window controls through the Run helpers. The first fact checks a
 * connection-lost popup that is rate limited and can be retried, along with the popup's answer
 * callback. The second checks dragging, edge resizing with minimum sizes, maximizing, minimizing
 * and closing. The Mouse helper moves the pointer, optionally presses or releases, and steps 0.05
 * seconds so each gesture takes effect.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Run;

public class WindowTests
{
    [Fact]
    public void ConnectionLostPopupOncePer500SecondsAndTryAgain()
    {
        using var run = new Run();
        run.Started();
        // With the server stopped, a game-news refresh raises the popup. After it is dismissed,
        // another load a couple of seconds later shows no popup.
        run.StopServer();
        Assert.True(Click("GameNewsRefresh"));
        Assert.True(Until(() => PopupShows("Connection Lost!")));
        Assert.Equal("No Thanks", Text("PopupCancelText"));
        Assert.True(Click("PopupCancel"));
        Assert.False(Get<Animator>("Popup").GetBool("Show"));

        Assert.True(Click("Tab(Clone)#2"));
        Frames(2);
        Assert.False(Get<Animator>("Popup").GetBool("Show"));

        // After a 500-second step the popup shows again. Confirming while the server is still down
        // brings it back, and once the server is up, confirming closes it.
        Engine.Step(500);
        Assert.True(Click("Tab(Clone)#1"));
        Assert.True(Until(() => PopupShows("Connection Lost!")));
        Assert.True(Click("PopupConfirm"));
        Assert.True(Until(() => PopupShows("Connection Lost!")));

        run.StartServer();
        Assert.True(Click("PopupConfirm"));
        Frames(1);
        Assert.False(Get<Animator>("Popup").GetBool("Show"));

        // Confirm passes true to the callback and Cancel passes false.
        var answers = new List<bool>();
        PopupModule.instance.Open(false, "Are you sure?", "", "Yes", "No", answers.Add);
        Assert.True(Click("PopupConfirm"));
        PopupModule.instance.Open(false, "Are you sure?", "", "Yes", "No", answers.Add);
        Assert.True(Click("PopupCancel"));
        Assert.Equal(new[] { true, false }, answers);
    }

    /// <summary>
    /// A null press only moves the pointer, true presses after the move and false releases.
    /// </summary>
    private static void Mouse(float x, float y, bool? press = null)
    {
        Engine.MouseMove(x, y);
        if (press == true) Engine.MouseDown();
        if (press == false) Engine.MouseUp();
        Frames(0.05f);
    }

    [Fact]
    public void WindowMovesResizesWithinItsMinimumAndMaximizes()
    {
        using var run = new Run();
        run.Started();
        Rect start = Window.GetRect();
        // Dragging from (200, 10) to (260, 20) shifts the window by (60, 10).
        Mouse(200, 10, true);
        Mouse(260, 20, false);
        Assert.Equal(start.x + 60, Window.GetRect().x);
        Assert.Equal(start.y + 10, Window.GetRect().y);

        // Within 5 pixels of the right edge the cursor turns horizontal. A 2000-pixel drag left
        // stops at the 700 minimum width, and the bottom edge likewise clamps height to 400.
        Mouse(Screen.width - 5, 300);
        Assert.Equal("HorizontalCursor", Cursor.current.name);
        Mouse(300, 300);
        Assert.Equal("DefaultCursor", Cursor.current.name);
        Mouse(Screen.width - 5, 300, true);
        Mouse(Screen.width - 2000, 300, false);
        Assert.Equal(700, Screen.width);
        Mouse(400, Screen.height - 5, true);
        Assert.Equal("VerticalCursor", Cursor.current.name);
        Mouse(400, Screen.height - 2000, false);
        Assert.Equal(400, Screen.height);

        // Maximize toggles, and a second press restores the exact earlier rect, compared as
        // strings.
        Rect restored = Window.GetRect();
        Assert.True(Click("Maximize"));
        Assert.True(Window.IsMaximized());
        Frames(0.1f);
        Assert.Contains("Window Is Maximized: True", Text("WindowStatus"));
        Assert.True(Click("Maximize"));
        Assert.Equal(restored.ToString(), Window.GetRect().ToString());
        Assert.True(Click("Minimize"));
        Assert.True(Window.Minimized);
        Assert.True(Click("Close"));
        Assert.True(Application.isQuitting);
    }
}

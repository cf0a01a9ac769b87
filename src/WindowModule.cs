/*
 * Runs the chrome of the app's window from Unity's immediate-mode GUI. Close, Maximize and
 * Minimize act on Window. OnGUI hit-tests the mouse on every GUI event against a 31-pixel top
 * strip and against 15- or 20-pixel edge and corner bands. A left press inside a band calls the
 * matching Window start method. A left release, or Window.MoveWindow being set while the left
 * button is up, calls the end methods. CursorID records which band last set a custom cursor, so
 * only that band restores DefaultCursor when the mouse leaves it. Start sets the minimum size, and
 * Update writes diagnostics into text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WindowModule : MonoBehaviour
{
    /// <summary>
    /// OnGUI shows these while the mouse is over an edge or corner band. DefaultCursor replaces
    /// them when it leaves.
    /// </summary>
    [Header("CURSORS")]
    public Texture2D DefaultCursor;
    public Texture2D VerticalCursor;
    public Texture2D HorizontalCursor;
    public Texture2D DiagonalLeftCursor;
    public Texture2D DiagonalRightCursor;

    /// <summary>
    /// Update overwrites this every frame with the resolution and window state.
    /// </summary>
    [Header("TEMP")]
    public Text text;


    /// <summary>
    /// After each window action the EventSystem selection is cleared, so the pressed UI element
    /// does not stay selected.
    /// </summary>
    public void Close()
    {
        Window.Exit();
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Toggles the state: a maximized window is restored and any other window is maximized.
    /// </summary>
    public void Maximize()
    {
        if (Window.IsMaximized()) Window.UnMaximize();
        else Window.Maximize();
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void Minimize()
    {
        Window.Minimize();
        EventSystem.current.SetSelectedGameObject(null);
    }

    #region OnGUI

    /// <summary>
    /// Holds the band whose cursor is showing: 1 left, 2 bottom-left, 3 bottom, 4 bottom-right, 5
    /// right, -1 none.
    /// </summary>
    int CursorID = -1;
    private void OnGUI()
    {
        // Drag Window Rect
        if (new Rect(0, 0, Screen.width, 31).Contains(Event.current.mousePosition))
        {
            // Event.mousePosition has its origin at the top-left, so this strip is the top 31
            // pixels of the window.
            if (Event.current.type == EventType.MouseDown && Event.current.button == 0) { Window.GrabStart(); }
            // Because && binds tighter than ||, this reads as a left MouseUp, or MoveWindow set
            // while the left mouse button is not held.
            if (Event.current.type == EventType.MouseUp && Event.current.button == 0 || Window.MoveWindow && !Input.GetKey(KeyCode.Mouse0)) { Window.GrabEnd(); }
        }

        // Resize Bottom Right
        if (new Rect(Screen.width - 15, Screen.height - 15, 15, 15).Contains(Event.current.mousePosition))
        {
            // Corners are tested twice: first a 15x15 square, then a 20x20 square. The larger pass
            // runs only if the earlier bands did not return.
            Cursor.SetCursor(DiagonalRightCursor, new Vector2(15, 15), CursorMode.Auto);
            CursorID = 4;
            if (Event.current.type == EventType.MouseDown && Event.current.button == 0) { Window.ResizeDownRightStart(); }
        }
        else
        {
            if (CursorID == 4)
                Cursor.SetCursor(DefaultCursor, Vector2.zero, CursorMode.Auto);
        }

        // This runs wherever the mouse is, so a left release anywhere ends a bottom-right resize
        // and clears CursorID.
        if (Event.current.type == EventType.MouseUp && Event.current.button == 0 || Window.MoveWindow && !Input.GetKey(KeyCode.Mouse0))
        {
            Window.ResizeDownRightEnd();
            CursorID = -1;
        }

        // Resize Bottom Left
        if (new Rect(0, Screen.height - 15, 15, 15).Contains(Event.current.mousePosition))
        {
            Cursor.SetCursor(DiagonalLeftCursor, new Vector2(15, 15), CursorMode.Auto);
            CursorID = 2;
            if (Event.current.type == EventType.MouseDown && Event.current.button == 0)
                Window.ResizeDownLeftStart();
        }
        else
        {
            if (CursorID == 2)
                Cursor.SetCursor(DefaultCursor, Vector2.zero, CursorMode.Auto);
        }

        if (Event.current.type == EventType.MouseUp && Event.current.button == 0 || Window.MoveWindow && !Input.GetKey(KeyCode.Mouse0))
        {
            Window.ResizeDownLeftEnd();
            CursorID = -1;
        }
        // Once a band owns the cursor, returning here skips the later bands, so their else
        // branches cannot swap the cursor back.
        if (CursorID == 2) return;

        // Resize Bottom Right
        if (new Rect(Screen.width - 20, Screen.height - 20, 20, 20).Contains(Event.current.mousePosition))
        {
            Cursor.SetCursor(DiagonalRightCursor, new Vector2(20, 20), CursorMode.Auto);
            CursorID = 4;
            if (Event.current.type == EventType.MouseDown && Event.current.button == 0) { Window.ResizeDownRightStart(); }
        }
        else
        {
            if (CursorID == 4)
                Cursor.SetCursor(DefaultCursor, Vector2.zero, CursorMode.Auto);
        }

        if (Event.current.type == EventType.MouseUp && Event.current.button == 0 || Window.MoveWindow && !Input.GetKey(KeyCode.Mouse0))
        {
            CursorID = -1;
            Window.ResizeDownRightEnd();
        }
        if (CursorID == 4) return;

        // Resize Bottom Left
        if (new Rect(0, Screen.height - 20, 20, 20).Contains(Event.current.mousePosition))
        {
            Cursor.SetCursor(DiagonalLeftCursor, new Vector2(20, 20), CursorMode.Auto);
            CursorID = 2;
            if (Event.current.type == EventType.MouseDown && Event.current.button == 0) { Window.ResizeDownLeftStart(); }
        }
        else
        {
            if (CursorID == 2)
                Cursor.SetCursor(DefaultCursor, Vector2.zero, CursorMode.Auto);
        }

        if (Event.current.type == EventType.MouseUp && Event.current.button == 0 || Window.MoveWindow && !Input.GetKey(KeyCode.Mouse0))
        {
            CursorID = -1;
            Window.ResizeDownLeftEnd();
        }
        if (CursorID == 2) return;

        // Resize Left
        if (new Rect(0, 30, 15, Screen.height - 45).Contains(Event.current.mousePosition))
        {
            // The left band runs from y 30 to Screen.height - 15, between the top strip and the
            // bottom corner. At a height of 400 it covers y 30 to 385.
            Cursor.SetCursor(HorizontalCursor, new Vector2(15, 15), CursorMode.Auto);
            CursorID = 1;
            if (Event.current.type == EventType.MouseDown && Event.current.button == 0)
                Window.ResizeLeftStart();
        }
        else
        {
            if (CursorID == 1)
                Cursor.SetCursor(DefaultCursor, Vector2.zero, CursorMode.Auto);
        }

        if (Event.current.type == EventType.MouseUp && Event.current.button == 0 || Window.MoveWindow && !Input.GetKey(KeyCode.Mouse0))
        {
            CursorID = -1;
            Window.ResizeLeftEnd();
        }
        if (CursorID == 1) return;


        // Resize Bottom
        if (new Rect(15, Screen.height - 15, Screen.width - 30, 15).Contains(Event.current.mousePosition))
        {
            // The bottom band leaves out the 15-pixel corners. At a width of 700 it covers x 15 to
            // 685.
            Cursor.SetCursor(VerticalCursor, new Vector2(15, 15), CursorMode.Auto);
            CursorID = 3;
            if (Event.current.type == EventType.MouseDown && Event.current.button == 0) { Window.ResizeDownStart(); }
        }
        else
        {
            if (CursorID == 3)
                Cursor.SetCursor(DefaultCursor, Vector2.zero, CursorMode.Auto);
        }

        if (Event.current.type == EventType.MouseUp && Event.current.button == 0 || Window.MoveWindow && !Input.GetKey(KeyCode.Mouse0))
        {
            Window.ResizeDownEnd();
        }
        if (CursorID == 3) return;


        // Resize Right
        if (new Rect(Screen.width - 15, 30, 15, Screen.height - 45).Contains(Event.current.mousePosition))
        {
            Cursor.SetCursor(HorizontalCursor, new Vector2(15, 15), CursorMode.Auto);
            CursorID = 5;
            if (Event.current.type == EventType.MouseDown && Event.current.button == 0) { Window.ResizeRightStart(); }
        }
        else
        {
            if (CursorID == 5)
                Cursor.SetCursor(DefaultCursor, Vector2.zero, CursorMode.Auto);
        }

        if (Event.current.type == EventType.MouseUp && Event.current.button == 0 || Window.MoveWindow && !Input.GetKey(KeyCode.Mouse0))
        {
            Window.ResizeRightEnd();
            CursorID = -1;
        }

        if (CursorID == 5) return;
        // Reached only when no band has claimed the cursor on this event.
        CursorID = -1;
    }

    #endregion

    #region Other Funcs
    private void Start()
    {
        // Passes a minimum size of 700 by 400 to Window before the first frame runs.
        Window.SetMinWidth(700);
        Window.SetMinHeight(400);
    }

    private void Update()
    {
        // Rebuilt every frame. Window.Maximized and Window.GetRect() are turned into text through
        // string concatenation.
        text.text = "Current Resolution: " + Screen.currentResolution.ToString() +
                    "\nWindow Is Maximized: " + Window.IsMaximized().ToString() +
                    "\nWindow Max Rect: " + Window.Maximized +
                    "\nWindow Res: " + Window.GetRect();
    }
    #endregion
}

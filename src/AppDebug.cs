/*
 * A debug overlay for Unity. In debug builds, holding a two-finger touch for more than a second
 * shows or hides it. While it is shown, each OnGUI pass first refreshes the text of the enabled
 * windows, then draws them as draggable GUILayout windows, plus a "Debug" bar of toggles that
 * turns each window on or off. The log window reads a static line list that is filled by the log
 * callback registered in Awake and by the static Log helper. Awake must run before the windows,
 * the callback or GetInstance are usable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// デバッグ表示クラス
/// </summary>
public class AppDebug : MonoBehaviour
{
    /// <summary>デバッグ表示ウィンドウの種類</summary>
    public enum WindowId
    {
        time = 1,
        memory,
        device,
        log,
        button,
    }

    /// <summary>デバッグウィンドウ抽象クラス</summary>
    public abstract class WindowBase
    {
        /// <summary>
        /// Used both as the GUI window id, which must be unique per window, and as the step for the
        /// default position offsets.
        /// </summary>
        public int id;
        public string title;
        public StringBuilder text;
        public Rect pos;
        public bool enabled;

        /// <summary>
        /// Being private, it makes every subclass chain to the (WindowId, string) constructor.
        /// </summary>
        private WindowBase()
        {
        }

        /// <summary>コンストラクタ</summary>
        public WindowBase( WindowId _id, string _title )
        {
            this.text = new StringBuilder();
            this.id = (int)_id;
            this.title = _title;
            // Width and height of zero let GUILayout.Window size the window to its content. For
            // example, with a screen height of 1080, time (id 1) starts at (32, 324) and memory
            // (id 2) starts at (64, 432).
            this.pos.Set( this.id * 32, Screen.height / 5 + this.id*(Screen.height/10), 0f, 0f );
        }

        /// <summary>更新</summary>
        public virtual void Update()
        {
        }

        /// <summary>デバッグ表示</summary>
        public virtual void WinFunc( int _id )
        {
            GUIStyle boxStyle = new GUIStyle( GUI.skin.box );
            boxStyle.alignment = TextAnchor.UpperLeft;
            boxStyle.wordWrap = false;
            GUILayout.Box( this.text.ToString(), boxStyle );
            // Called last with no rect, so the whole window becomes the drag area after the box
            // has had its turn at input.
            GUI.DragWindow();
        }
    }

    /// <summary>時間表示ウィンドウ</summary>
    public class TimeWindow : WindowBase
    {
        /// <summary>コンストラクタ</summary>
        public TimeWindow() : base( WindowId.time, "Time" )
        {
        }

        /// <summary>更新</summary>
        public override void Update()
        {
            // Clearing the builder rather than replacing it reuses its buffer on every refresh.
            this.text.Length = 0;
            // A deltaTime of 0.016 shows as 62.5000 FPS. Because this runs from OnGUI, it reflects
            // the last frame's delta.
            text.AppendFormat( "FPS : {0:0.0000}  (Fixed : {1:0.0000})", 1.0f / Time.deltaTime, 1.0f / Time.fixedDeltaTime ).AppendLine();
            text.AppendFormat( "Delta : {0:0.0000}  (Scale : {1:0.00})", Time.deltaTime, Time.timeScale ).AppendLine();
            text.AppendFormat( "Elapsed Time : {0:0.000} s", Time.realtimeSinceStartup ).AppendLine();
            text.AppendFormat( "Frame Count : {0}", Time.frameCount );
        }
    }

    /// <summary>メモリ表示ウィンドウ</summary>
    public class MemoryWindow : WindowBase
    {
        public uint memMax;
        public uint monoMax;

        /// <summary>コンストラクタ</summary>
        public MemoryWindow()
            : base( WindowId.memory, "Memory" )
        {
            this.memMax = 0;
            this.monoMax = 0;
        }

        /// <summary>更新</summary>
        public override void Update()
        {
            // Peaks are sampled only while this window is enabled and the overlay is shown,
            // because Update is called only then.
            uint mem = UnityEngine.Profiler.GetTotalAllocatedMemory();
            uint mono = UnityEngine.Profiler.GetMonoUsedSize();
            if ( this.memMax < mem )
            {
                this.memMax = mem;
            }
            if ( this.monoMax < mono )
            {
                this.monoMax = mono;
            }
            this.text.Length = 0;
            // UNIT_MB turns bytes into megabytes; for example, 52428800 bytes prints as 50.00.
            text.AppendFormat( "Memory : {0:0.00} / {1:0.00}  (Max {2:0.00})",
                               mem * UNIT_MB,
                               UnityEngine.Profiler.GetTotalReservedMemory() * UNIT_MB,
                               this.memMax * UNIT_MB ).AppendLine();
            text.AppendFormat( "Mono : {0:0.00} / {1:0.00}  (Max {2:0.00})",
                               mono * UNIT_MB,
                               UnityEngine.Profiler.GetMonoHeapSize() * UNIT_MB,
                               this.monoMax * UNIT_MB );
        }
    }

    /// <summary>デバイス表示ウィンドウ</summary>
    public class DeviceWindow : WindowBase
    {
        /// <summary>コンストラクタ</summary>
        public DeviceWindow()
            : base( WindowId.device, "Device" )
        {
            // The device text is filled once here. There is no Update override, so the inherited
            // empty Update leaves it unchanged.
            text.AppendFormat( "CPU : {0} ({1})", SystemInfo.processorType, SystemInfo.processorCount ).AppendLine();
            text.AppendFormat( "Graphics Device : {0}", SystemInfo.graphicsDeviceName ).AppendLine();
            text.AppendFormat( "System Memory : {0} MB", SystemInfo.systemMemorySize ).AppendLine();
            text.AppendFormat( "Graphics Memory : {0} MB", SystemInfo.graphicsMemorySize ).AppendLine();
            text.AppendFormat( "Device Model : {0}", SystemInfo.deviceModel ).AppendLine();
            text.AppendFormat( "Operating System : {0}", SystemInfo.operatingSystem ).AppendLine();
            text.AppendFormat( "Vibration : {0}", SystemInfo.supportsVibration ? "Yes" : "No" ).AppendLine();
            text.AppendFormat( "Gyroscope : {0}", SystemInfo.supportsGyroscope ? "Yes" : "No" ).AppendLine();
            text.AppendFormat( "Location Service : {0}", SystemInfo.supportsLocationService ? "Yes" : "No" );
        }
    }

    /// <summary>ログ表示ウィンドウ</summary>
    public class LogWindow : WindowBase
    {
        private const int MAX_LINE = 8;
        private Vector2 scrollPos;
        private int scrollIndex;
        private int scrollMax;
        private bool autoScroll;

        /// <summary>コンストラクタ</summary>
        public LogWindow()
            : base( WindowId.log, "Log" )
        {
            this.autoScroll = true;
            // Overrides the base placement: the window spans the full screen width, starting at
            // 60% of the screen height.
            this.pos.Set( 0, Screen.height * .6f, Screen.width, 0f );
        }

        /// <summary>更新</summary>
        public override void Update()
        {
            this.scrollMax = (( AppDebug.logs.Count < MAX_LINE )? 0 : AppDebug.logs.Count - MAX_LINE) + 1;
            if ( this.autoScroll )
            {
                this.scrollIndex = this.scrollMax - 1;
            }
            // Keeps a negative start index from reaching the list index below.
            if ( this.scrollIndex < 0 )
            {
                this.scrollIndex = 0;
            }
            this.text.Length = 0;
            // Always emits MAX_LINE rows, padding with empty ones, so the box keeps a steady
            // eight-line height.
            for ( int i=0; i<MAX_LINE; i++ )
            {
                int n = this.scrollIndex + i;
                if ( n < AppDebug.logs.Count )
                {
                    this.text.Append( AppDebug.logs[n] );
                }
                // No line break after the last row, which avoids an extra blank line at the
                // bottom.
                if ( i < MAX_LINE-1 )
                {
                    this.text.AppendLine();
                }
            }
        }

        /// <summary>デバッグ表示</summary>
        public override void WinFunc( int _id )
        {
            GUIStyle boxStyle = new GUIStyle( GUI.skin.box );
            boxStyle.alignment = TextAnchor.UpperLeft;
            boxStyle.wordWrap = false;
            GUIContent content = new GUIContent( this.text.ToString() );
            // The text's natural size drives both the label size and the scroll view height.
            Vector2 size = boxStyle.CalcSize( content );
            GUIStyle scrollStyle = new GUIStyle( GUI.skin.horizontalScrollbar );
            GUIStyle scrollVStyle = new GUIStyle( GUI.skin.verticalScrollbar );
            GUILayout.BeginHorizontal();
            // The horizontal bar is always shown and the vertical bar is not. The height adds 32
            // pixels so the horizontal bar does not cover the text.
            this.scrollPos = GUILayout.BeginScrollView(
                                   this.scrollPos,
                                   true,
                                   false,
                                   scrollStyle,
                                   scrollVStyle,
                                   GUILayout.Width( Screen.width * .9f ),
                                   GUILayout.Height( size.y + 32f ) );
            {
                // A label width of at least the screen width, inside a view 90% as wide, lets long
                // stack lines scroll sideways.
                GUILayout.Label( content, boxStyle,
                                 GUILayout.Width( Math.Max( size.x, Screen.width ) ), GUILayout.Height( size.y ) );
            }
            GUILayout.EndScrollView();
            if ( !this.autoScroll )
            {
                // In free mode, this scrollbar picks the start index from 0 to scrollMax. Casting
                // to int truncates the dragged value to a whole line.
                this.scrollIndex = (int)GUILayout.VerticalScrollbar( this.scrollIndex, 1, 0, this.scrollMax, GUILayout.Height( size.y ) );
            }
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            if ( GUILayout.Button( "Export" ) )
            {
                // ファイルに出力
                string path = string.Format( "{0}{1}log_{2}.txt",
                        AppData.GetInstance().currentDataPath,
                        Path.DirectorySeparatorChar,
                        DateTime.Now.ToString( "yyyyMMddHHmmss" ) );
                // Writes every stored line, not only the eight on screen, to a timestamped file
                // under the app data path.
                using ( StreamWriter file = new StreamWriter( path ) )
                {
                    foreach ( var line in AppDebug.logs )
                    {
                        file.WriteLine( line );
                    }
                }

            }
            if ( GUILayout.Button( "Clear" ) )
            {
                // Update recomputes the start index on the next refresh against the now empty
                // list.
                AppDebug.logs.Clear();
            }
            if ( GUILayout.Button( this.autoScroll ? "Free" : "Auto" ) )
            {
                this.autoScroll = !this.autoScroll;
            }
            GUILayout.EndHorizontal();
            GUI.DragWindow();
        }
    }


    //-------------------------------------------------------------


    private const double UNIT_MB = 1.0 / (1024 * 1024);

    /// <summary>
    /// Created in Awake; exposed publicly so other scripts can reach each window.
    /// </summary>
    public TimeWindow timeWindow;
    public MemoryWindow memoryWindow;
    public DeviceWindow deviceWindow;
    public LogWindow logWindow;
    /// <summary>
    /// The drawing order and the toggle bar order follow this list.
    /// </summary>
    private List<WindowBase> windowList = new List<WindowBase>();
    private bool isShow;
    private float touchTime;
    private bool isTouch;
    /// <summary>
    /// An x of 8 and a width of the screen width minus 16 give 8-pixel side margins; the height is
    /// sized by layout.
    /// </summary>
    private Rect buttonWindowPos = new Rect( 8, 100, Screen.width - 16, 0 );
    private static AppDebug instance = null;
    /// <summary>
    /// Defaults to the build's debug flag and gates every capture and helper below.
    /// </summary>
    public static bool isEnableLog = UnityEngine.Debug.isDebugBuild;
    /// <summary>
    /// Static so the log window, the callback and the static helpers share one list.
    /// </summary>
    private static List<string> logs = new List<string>();
    private static List<string> logErrors = new List<string>();

    private void Awake()
    {
        instance = this;

        timeWindow = new TimeWindow();
        memoryWindow = new MemoryWindow();
        deviceWindow = new DeviceWindow();
        logWindow = new LogWindow();

        windowList.Add( timeWindow );
        windowList.Add( memoryWindow );
        windowList.Add( deviceWindow );
        windowList.Add( logWindow );
        UnityEngine.Application.RegisterLogCallback( HandleLog );
    }

    private void Update()
    {
        // The second condition, together with the check below, keeps the gesture from ever
        // toggling the overlay in non-debug builds.
        if ( UnityEngine.Input.touchCount >= 2 && UnityEngine.Debug.isDebugBuild )
        {
            // Only a touch that has just begun sets the flag. Two fingers resting without a new
            // touch keep whatever state the flag already has.
            if ( UnityEngine.Input.GetTouch(0).phase == TouchPhase.Began || UnityEngine.Input.GetTouch(1).phase == TouchPhase.Began )
            {
                isTouch = true;
            }
        }
        else
        {
            isTouch = false;
        }
        if ( !UnityEngine.Debug.isDebugBuild )
        {
            isTouch = false;
        }

        if ( isTouch )
        {
            // touchTime is reset only when the toggle fires.
            touchTime += Time.deltaTime;
            if ( touchTime > 1f )
            {
                isShow = !isShow;
                touchTime = 0f;
                isTouch = false;
            }
        }
    }

    private void OnGUI()
    {
        if ( isShow )
        {
            // Text is refreshed before drawing so each window shows current values.
            foreach ( WindowBase w in windowList )
            {
                if ( w.enabled )
                {
                    w.Update();
                }
            }

            foreach ( WindowBase w in windowList )
            {
                if ( w.enabled )
                {
                    // The returned rect is stored back so drags and layout sizing persist across
                    // frames.
                    w.pos = GUILayout.Window( w.id, w.pos, w.WinFunc, w.title, GUI.skin.window );
                }
            }
            // Uses the button id so this bar never shares an id with the four windows.
            buttonWindowPos = GUILayout.Window( (int)WindowId.button, buttonWindowPos,
                delegate( int windowId )
                {
                    GUILayout.BeginHorizontal();
                    {
                        foreach( WindowBase w in windowList )
                        {
                            // Lists every window, whether enabled or not, so hidden ones can be
                            // turned back on. The flags start false, so at first only this bar
                            // appears.
                            w.enabled = GUILayout.Toggle( w.enabled, w.title );
                        }
                    }
                    GUILayout.EndHorizontal();
                    GUI.DragWindow();
                }, "Debug",
                GUI.skin.window );
        }
    }
    private void HandleLog( string logString, string stackTrace, LogType type )
    {
        // Each entry adds a "<type>" header line, then the message, then one line per non-empty
        // stack line. Assert messages are skipped.
        if ( isEnableLog && type != LogType.Assert )
        {
            AppDebug.logs.Add( "<" + type + ">" );
            AppDebug.logs.Add( logString );
            // Splitting on all three line-ending forms handles traces from any platform.
            string[] splitString = stackTrace.Split( new string[]{ "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries );
            foreach( string line in splitString )
            {
                AppDebug.logs.Add( line );
            }
        }
    }
    public static void LogError( object obj )
    {
        if ( isEnableLog )
        {
            UnityEngine.Debug.LogError( obj );
            AppDebug.logErrors.Add( obj.ToString() );
        }
    }

    public static void Log( object obj )
    {
        if ( isEnableLog )
        {
            UnityEngine.Debug.Log( obj );
            AppDebug.logs.Add( obj.ToString() );
        }
    }
    /// <summary>
    /// Returns null until some instance has run Awake; with several instances, the last one to run
    /// Awake wins.
    /// </summary>
    public static AppDebug GetInstance()
    {
        return instance;
    }
    public static void MasterErrorLog( string errMsg, Exception e )
    {
        if ( isEnableLog )
        {
            // Goes through Debug.Log, so while the callback is registered it is captured as a
            // normal Log entry.
            Debug.Log( string.Format( "★★★★★ Master Error: {0} {1} ★★★★★", errMsg, e.ToString() ) );
        }
    }

    public static void DumpToXML( System.Object obj )
    {
        try
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = System.Text.Encoding.UTF8;
            // Serializes using the object's runtime type. A null argument throws here and ends up
            // in the catch below.
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            XmlWriter writer = XmlWriter.Create(stream, settings);
            serializer.Serialize(writer, obj);
            stream.Seek(0, SeekOrigin.Begin);
            XmlDocument doc = new XmlDocument();
            // Reloading the stream into an XmlDocument yields the whole dump as one string for
            // Log.
            doc.Load(stream);
            string outdata = doc.OuterXml;
            Log (outdata);
        }
        catch (Exception e)
        {
            // Any serialization failure, such as a type that XmlSerializer cannot handle, is
            // reported by its message instead of being thrown.
            Log("DumpToXML:error");
            Log (e.Message);
        }
    }
}

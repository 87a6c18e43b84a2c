using FullInspector;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// We've written a custom scale mode solution from which we don't even use
/// unity's built-in scale mode solution. We do this because we want all
/// apps and content to be rendered at the same logical size regardless of
/// whether they're 3D or 2D. Also, we don't want most things inheriting basic
/// rotation/position/scale info form the parent gameObject.
/// AppContainer - At the topmost level is this container. This container
/// serves as the bounding volume for the app's existence. It has a set
/// resolution along with whether or not it should be 3D. In the case of
/// a 3D app, the resolution is used to derive a likely worldspace size.
/// </summary>
public class AppContainer : BaseBehavior {
    private Vector2 windowRes;

    /// <summary>
    /// Should the sizing algorithm expect the AppContainer to reside
    /// within an arbitrary sized display, or a display with a fixed resolution?
    /// </summary>
    public bool UseFixedResolution = false;

    [HideInInspector] [JsonProperty] private int _pixelWidth;

    [ShowInInspector]
    public int PixelWidth {
        // Without a fixed resolution, the live screen size is returned and any value set is
        // discarded.
        get { return (UseFixedResolution) ? _pixelWidth : (int)GetScreenSize().x; }
        set {
            if(UseFixedResolution) {
                _pixelWidth = value;
            }
        }
    }

    [HideInInspector] [JsonProperty] private int _pixelHeight;

    [ShowInInspector]
    public int PixelHeight {
        get { return (UseFixedResolution) ? _pixelHeight : (int)GetScreenSize().y; }
        set {
            if(UseFixedResolution) {
                _pixelHeight = value;
            }
        }
    }

    [InspectorName("Use Custom Config")]
    public bool UseCustomConfig;

    [HideInInspector]
    [JsonProperty("config")]
    private AppConfigBase _config;

    [JsonIgnore]
    [ShowInInspector]
    [InspectorShowIf("UseCustomConfig")]
    public AppConfigBase CustomConfig {
        get {
            return _config;
        }
        set {
            _config = value;
        }
    }

    /// <summary>
    /// Specify if this application can be rendered in 3D spac.
    /// </summary>
    public bool Is3D;

    bool Is2D {
        get {
            return !Is3D;
        }
    }

    /// <summary>
    /// If this is a 2D app, this value specifies the 0,0,0 coordinate
    /// for the app's camera.
    /// </summary>
    [InspectorShowIf("Is2D")]
    public Rect ScreenViewPort;

    /// <summary>
    /// If this is a 3D app, this value specifies the width and height
    /// in 3D space.
    /// </summary>
    [InspectorShowIf("Is3D")]
    public Vector2 WorldSize;

    public GameObject V3AppPrefab;
    
    /// <summary>
    /// A reference to the currently attached app object. This value *must*
    /// be attached at runtime by calling AttachApp before it will be valid.
    /// </summary>
    public V3App CurrentApp {
        get;
        private set;
    }

    /// <summary>
    /// This should be the run-time way of specifying an app's game object. When
    /// first created, the AppContainer controls how the app's root game object
    /// renders itself inside the window.
    /// </summary>
    /// <param name="app">An app script.</param>
    public void AttachApp(V3App app) {
        CurrentApp = app;
        RefreshRenderers();
    }

    int lastPixelHeight;
    int lastPixelWidth;
    public void Update() {
        bool mustRefreshRenderers = false;

        // Refresh the app window when !UseFixedResolution and pixelWidth/pixelHeight change
        Vector2 v = GetScreenSize();
        // The last-size check also catches edits to the fixed resolution, not only changes to the
        // window size.
        if(v != windowRes || lastPixelWidth != PixelWidth || lastPixelHeight != PixelHeight) {

            if(!UseFixedResolution) {
                // These setters have no effect here because the fixed resolution is off. The
                // assignments are kept only for symmetry.
                PixelWidth = (int)v.x;
                PixelHeight = (int)v.y;
            }

            windowRes = v;
            mustRefreshRenderers = true;
        }

        // Refresh the renderers when this container's transform or properties change.
        if(transform.hasChanged) {
            // hasChanged is reset by hand, since Unity never clears it.
            transform.hasChanged = false;
            mustRefreshRenderers = true;
        }

        if(mustRefreshRenderers) {
            RefreshRenderers();
        }

        // Recorded after the refresh, so the next frame compares against the values that were just
        // applied.
        lastPixelWidth = PixelWidth;
        lastPixelHeight = PixelHeight;
    }

    void RefreshRenderers() {
        if(CurrentApp != null && CurrentApp.Renderers != null) {
            foreach(KeyValuePair<string, Behaviour> item in CurrentApp.Renderers) {
                Behaviour bb = item.Value;

                // Figure out the viewport to use, preserving aspect ratio.
                // Here we obtain a centered fit within this container's
                // screen viewport. This should get us the largest
                // logical resolution viewport we can manage while maintaining
                // a symmetric kept-ratio view.

                float scale2 = 1;
                // A zero width or height would divide by zero in the fit, so the raw viewport is
                // used instead.
                Rect fitRect = (PixelWidth == 0 || PixelHeight == 0) ? ScreenViewPort : FitResolutionWithin(ScreenViewPort, out scale2);

                if(bb is Canvas) {
                    Canvas c = ((Canvas)bb);

                    if(c.renderMode == RenderMode.ScreenSpaceCamera) {
                        // Set canvas's camera viewport.
                        c.worldCamera.rect = fitRect;

                        // Turn on canvas pixel scaling.
                        UnityEngine.UI.CanvasScaler cs = c.GetComponent<UnityEngine.UI.CanvasScaler>();

                        if(cs == null) {
                            cs = c.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
                        }

                        // The canvas scale matches the fit scale, so UI laid out at PixelWidth by
                        // PixelHeight fills the fitted rect.
                        cs.scaleFactor = scale2;
                    }

                } else if(bb is Camera) {
                    Camera cam = (Camera)bb;
                    // Cameras get the unfitted viewport, and only screen-space-camera canvases are
                    // letterboxed.
                    cam.rect = ScreenViewPort;
                }

            }
        }
    }

    /// <summary>
    /// Returns a viewport rectangle that fits this app into the given screenViewport
    /// rectangle while maintaining symmetric aspect ratio.
    /// </summary>
    /// <param name="screenViewport">The bounding viewport in 0.0 - 1.0 coordinate with 0,0 in the bottom left.</param>
    /// <param name="scale"></param>
    /// <returns></returns>
    Rect FitResolutionWithin(Rect screenViewport, out float scale) {
        Vector2 screenSize = GetScreenSize();
        float currentPixelWidth = screenViewport.width * screenSize.x;
        float currentPixelHeight = screenViewport.height * screenSize.y;

        float wScale = currentPixelWidth / PixelWidth;
        float hScale = currentPixelHeight / PixelHeight;
        // The smaller scale keeps the aspect ratio and fits both axes.
        scale = Mathf.Min(wScale, hScale);

        float w = scale * PixelWidth;
        float h = scale * PixelHeight;

        Rect r = new Rect();
        r.width = w / screenSize.x;
        r.height = h / screenSize.y;
        r.x = screenViewport.x + ((screenViewport.width - r.width) / 2);
        r.y = screenViewport.y + ((screenViewport.height - r.height) / 2);
        return r;
    }

    public Vector2 GetScreenSize() {
        return new Vector2(Screen.width, Screen.height);
    }
}

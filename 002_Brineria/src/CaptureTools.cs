/*
 * Renders a camera into a temporary render texture and reads the result into a new Texture2D.
 * Promise-based variants wait for the end of the frame, or for another promise, before capturing.
 * CaptureConfig holds a fixed capture rectangle or a scale, and Recalculate turns that into
 * screenRect from the camera's pixel size before each call into the shared CaptureTools instance.
 * The render step plays a shutter sound through a SoundManager looked up from services, swaps the
 * camera's pixelRect and targetTexture for the capture, and puts both back afterwards.
 */
using System.Collections;
using Promises;
using UnityEngine;

public class CaptureTools
{
	public static float DEFAULT_SCALE = 1;
	public static int DEFAULT_ANTIALIASING = 4;

    private static CaptureTools _mono;
    public static CaptureTools Mono
    {
        get
        {
            if (_mono == null)
            {
                _mono = new CaptureTools();
            }
            return _mono;
        }
    }

    public IPromise<Texture2D> TakeScreenshot(Camera camera, CaptureConfig config) { // renders reference camera
		// Waits for the end of the current frame before capturing.
		return TakeScreenshotAfter( EndOfFrame().AsPromise(), camera, config );
	}

    protected IEnumerator EndOfFrame()
    {
        yield return new WaitForEndOfFrame();
    }

	public IPromise<Texture2D> TakeScreenshotAfter(IPromise delay, Camera camera, CaptureConfig config)
	{
        Deferred<Texture2D> def = new Deferred<Texture2D>();
   
		delay.Done(() => {
            def.Resolve(TakeScreenshotNow(camera, config));
        });

        return def;
	}

    public Texture2D TakeScreenshotNow(Camera camera, CaptureConfig config, RenderTexture renderTexture)
    {
        BRARIMEX.ServiceLocation.Services.Get<SoundManager>().PlaySound("click_camera_shutter");

        Rect pixelRect = camera.pixelRect;
        RenderTexture target = camera.targetTexture;

        // The camera's own rect and target were saved above and are restored after reading, so the
        // camera draws as before in later frames.
        camera.pixelRect = config.screenRect;
        camera.targetTexture = renderTexture;

        camera.Render ();

        Texture2D target2D = ReadPixels(camera, config);

        camera.targetTexture = target;
        camera.pixelRect = pixelRect;

        return target2D;
    }

    public Texture2D TakeScreenshotNow(Camera camera, CaptureConfig config)
    {
        // Uses a 24-bit depth buffer and a size rounded up from screenRect, and releases the
        // texture as soon as the pixels have been copied out.
        RenderTexture renderTexture = RenderTexture.GetTemporary(config.screenWidth, config.screenHeight,
                                                                24,
                                                                RenderTextureFormat.Default,
                                                                RenderTextureReadWrite.Default, config.antialiasing);

        Texture2D target2D = TakeScreenshotNow(camera, config, renderTexture);

        RenderTexture.ReleaseTemporary(renderTexture);

        return target2D;
    }

    public Texture2D ReadPixels(Camera camera, CaptureConfig config)
    {
        // Returns null when there is no target texture, which is also the case when the other
        // overload is passed a null render texture.
        if(camera == null || camera.targetTexture == null)
            return null;

        // ReadPixels copies from whatever RenderTexture.active is, so that is switched to the
        // camera's target and then restored.
        var storedTarget = RenderTexture.active;

        Texture2D cap = new Texture2D(config.screenWidth, config.screenHeight, config.format, false);

        RenderTexture.active = camera.targetTexture;
        cap.ReadPixels ( config.screenRect, 0, 0 );

        RenderTexture.active = storedTarget;

        return cap;
    }
}

public struct CaptureConfig {
    /// <summary>
    /// A fixed capture rect; a width or height of zero means that side is taken from the camera
    /// size times scale.
    /// </summary>
    readonly Rect rect;

    public readonly float scale;

	public TextureFormat format;
	public Rect screenRect;

    public int screenWidth {
        get { return Mathf.CeilToInt(screenRect.width); }
    }
    public int screenHeight {
        get { return Mathf.CeilToInt(screenRect.height); }
    }

	public int antialiasing;

	/// <summary>
	/// With the scale constructor the rect is empty, so both sides come from the camera at capture
	/// time.
	/// </summary>
	public CaptureConfig ( float scale, int antialiasing = 4 )
	{
		this.rect = default(Rect);

		this.antialiasing = antialiasing;
		this.scale = scale;

		this.screenRect = default(Rect);
		this.format = TextureFormat.ARGB32;
	}

	public CaptureConfig ( Rect rect, int antialiasing = 4 )
	{
        this.rect = rect;

		this.antialiasing = antialiasing;
		this.scale = 0;

		this.screenRect = default(Rect);
		this.format = TextureFormat.ARGB32;
	}

	public static CaptureConfig CreateDefaultConfig ()
	{
		return new CaptureConfig( CaptureTools.DEFAULT_SCALE, CaptureTools.DEFAULT_ANTIALIASING );
	}

    public Texture2D TakeScreenshotNow(Camera camera) {
        Recalculate(camera);
        return CaptureTools.Mono.TakeScreenshotNow(camera, this);
    }

    public IPromise<Texture2D> TakeScreenshotAfter(IPromise delay, Camera camera) {
        Recalculate(camera);
        return CaptureTools.Mono.TakeScreenshotAfter(delay, camera, this);
    }

    public IPromise<Texture2D> TakeScreenshot(Camera camera) {
        Recalculate(camera);
        return CaptureTools.Mono.TakeScreenshot(camera, this);
    }

    void Recalculate(Camera camera) {
		screenRect = rect;
        if (screenRect.width <= 0) {
            // A zero or negative side is filled from the camera size times scale, so 1920 by 1080
            // at scale 0.5 gives 960 by 540. The rect constructor sets scale to 0, so a side left
            // at zero there stays zero.
            screenRect.width = Mathf.CeilToInt(camera.pixelWidth * scale);
        }
        if (screenRect.height <= 0) {
            screenRect.height = Mathf.CeilToInt(camera.pixelHeight * scale);
        }
    }
}

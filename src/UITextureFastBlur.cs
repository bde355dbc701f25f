/*
 * Replaces the UITexture's main texture with a box-blurred, fully opaque copy on Start. FastBlur
 * copies the pixels into source. Each pass blurs horizontally into blurred and copies the result
 * back, then does the same vertically. The shared avg fields carry one window's sums through
 * ResetPixel, AddPixel and CalcPixel.
 */
using UnityEngine;

public class UITextureFastBlur : MonoBehaviour {

	public bool blurOnStart = true;
	
	[Range(1, 10)]
	public int blurSize = 5;
	
	[Range(1, 4)]
	public int iterations = 1;
	
	private float avgR, avgG, avgB, avgA, blurPixelCount;
	private Texture2D source, blurred;
	
	
	// Use this for initialization
	void Start () {
	    if ( blurOnStart ) { SetBlur(blurSize, iterations); }
	}
	
	private void SetBlur(int size, int iter) {
		this.blurSize = size;
		this.iterations = iter;
		
		UITexture tex = GetComponent<UITexture>();
		if(tex.mainTexture == null)
		{
			return;
		}
		// GetPixels32 in FastBlur requires the texture to be readable.
		Texture2D image = tex.mainTexture as Texture2D;
		tex.mainTexture = FastBlur(image, blurSize, iterations);
	}
	
	private Texture2D FastBlur( Texture2D image, int blurSize, int iterations ) {
		// Both textures are created fresh on every call.
		blurred = new Texture2D(image.width, image.height);
		source = new Texture2D(image.width, image.height);
		// Load Pixels from Source & Set to Destination, ignore Alpha pixels
		source.SetPixels32(image.GetPixels32());
		
		// Blur i times
		for ( int i = 0; i < iterations; i++ ) {
			// Blur Horizontally
			BlurImage(blurSize, true);
			// Blur Source with Horizoncal Blurred Dest
			source.SetPixels32(blurred.GetPixels32());
			
			// Blur Vertically
			BlurImage(blurSize, false);
			// Blur Source with Vertical Blurred Dest
			source.SetPixels32(blurred.GetPixels32());
		}//for_i_iterations
		
		blurred.Apply();
		return blurred;
	}
	
	private void BlurImage(int blurSize, bool horizontal) {
		int w = source.width;
		int h = source.height;
		
		if ( horizontal )
		{
			for ( int y = 0; y < h; y++ )
			{
				for ( int x = 0; x < w; x++ ) 
				{
					ResetPixel();
					// Sums up to blurSize pixels forward from x and up to blurSize backward,
					// counting x twice. For blurSize 5, x=10 and w=100, it reads 10..14 and 10..6,
					// a count of 10.
					for ( int x1 = x; (( x1 < x+blurSize ) && ( x1 < w )); x1++ )
					{
						AddPixel(source.GetPixel(x1, y));
					}
					for ( int x1 = x; (( x1 > x-blurSize ) && ( x1 > 0 )); x1-- )
					{
						AddPixel(source.GetPixel(x1, y));
					}
					CalcPixel();
					
					// Later x values overwrite these pixels, so each pixel's final value comes
					// from the window of its own x. Reads come from source, so these writes never
					// affect the current pass.
					for ( int x1 = x; (( x1 < x+blurSize ) && ( x1 < w )); x1++ ) 
					{
						// Alpha is forced to 1, so transparent areas turn opaque.
						blurred.SetPixel(x1, y, new Color(avgR, avgG, avgB, 1f));
					}
				}// for_x
			}// for_y
		}
		else 
		{
			for ( int x = 0; x < w; x++ )
			{
				for ( int y = 0; y < h; y++ )
				{
					ResetPixel();
					for ( int y1 = y; (( y1 < y+blurSize ) && ( y1 < h )); y1++ )
					{
						AddPixel(source.GetPixel(x, y1));
					}
					for ( int y1 = y; (( y1 > y-blurSize ) && ( y1 > 0 )); y1-- )
					{
						AddPixel(source.GetPixel(x, y1));
					}
					CalcPixel();
					
					for ( int y1 = y; (( y1 < y+blurSize ) && ( y1 < h )); y1++ ) 
					{
						blurred.SetPixel(x, y1, new Color(avgR, avgG, avgB, 1f));
					}
				}// for_y
			}// for_x
		}// if..else
	}
	
	private void AddPixel( Color pixel )
	{
		avgR += pixel.r;
		avgG += pixel.g;
		avgB += pixel.b;
		blurPixelCount++;
	}
	
	private void ResetPixel()
	{
		avgR = 0;
		avgG = 0;
		avgB = 0;
		blurPixelCount = 0;
	}
	
	private void CalcPixel()
	{
		// blurPixelCount is at least 1, because the forward loop always includes x itself.
		avgR = avgR / blurPixelCount;
		avgG = avgG / blurPixelCount;
		avgB = avgB / blurPixelCount;
	}
}

/*
 * Converts colors between RGB and HSV using small integer holder classes. RGB channels and S, V
 * and L run from 0 to 255, and hue runs from 0 to 360 degrees. RgbToHsv works on channels scaled
 * to 0..1 and scales back with truncation, while HsvToRgb picks one of six 60-degree hue sectors.
 * ColorHSL is not used by either converter.
 */
using UnityEngine;

public class HSVColor : MonoBehaviour {

	#region 类
	/// <summary>
	/// RGB triple whose property setters clamp each channel to 0..255; the constructor stores its
	/// arguments unclamped.
	/// </summary>
	public class ColorRGB
	{
		public ColorRGB(int r,int g,int b)
		{
			_r=r;_g=g;_b=b;
		}
		private int _r;
		public int R
		{
			get{return _r;}
			set{_r=value;_r = _r<=255 ?_r : 255;_r = _r>=0 ?_r : 0;}
		}
		private int _g;
		public int G
		{
			get{return _g;}
			set{_g=value;_g = _g<=255 ? _g: 255;_g = _g>=0 ? _g: 0;}
		}
		private int _b;
		public int B
		{
			get{return _b;}
			set{_b=value;_b = _b<=255 ? _b:255;_b = _b>=0 ? _b:0;}
		}
        /// <summary>
        /// Scales to Unity's 0..1 channels, so 255 gives 1.
        /// </summary>
        public Color GetColor()
        {
            return new Color(_r / 255f, _g / 255f, _b / 255f);
        }
	}
	/// <summary>
	/// Clamps like ColorRGB, except that H is limited to 0..360.
	/// </summary>
	public class ColorHSV
	{
		public ColorHSV(int h,int s,int v)
		{
			_h=h;_s=s;_v=v;
		}
		private int _h;
		public int H
		{
			get{return _h;}
			set{_h=value;_h =  _h<=360 ? _h:360 ;_h =  _h>=0 ? _h:0 ;}
		}
		private int _s;
		public int S
		{
			get{return _s;}
			set{_s=value;_s = _s<=255 ?_s : 255;_s = _s>=0 ?_s : 0;}
		}
		private int _v;
		public int V
		{
			get{return _v;}
			set{_v=value;_v = _v<=255 ?_v : 255;_v = _v>=0 ?_v : 0;}
		}
	}
	public class ColorHSL
	{
		public ColorHSL(int h,int s,int l)
		{
			_h=h;_s=s;_l=l;
		}
		private int _h;
		public int H
		{
			get{return _h;}
			set{_h=value;_h =  _h<=360 ? _h:360 ;_h =  _h>=0 ? _h:0 ;}
		}
		private int _s;
		public int S
		{
			get{return _s;}
			set{_s=value;_s = _s<=255 ?_s : 255;_s = _s>=0 ?_s : 0;}
		}
		private int _l;
		public int L
		{
			get{return _l;}
			set{_l=value;_l = _l<=255 ?_l : 255;_l = _l>=0 ?_l : 0;}
		}
	}
	#endregion

	#region 转换方法
	/// <summary>
	/// Rgbs the hsv.
	/// </summary>
	/// <returns>The hsv.</returns>
	/// <param name="rgb">Rgb.</param>
	public static ColorHSV RgbToHsv(ColorRGB rgb){
		float min,max,delta;
		float r = rgb.R*1.0f/255;
		float g = rgb.G*1.0f/255;
		float b = rgb.B*1.0f/255;
		min = Mathf.Min(r,g);
		min = Mathf.Min(min,b);
		max = Mathf.Max(r,g);
		max = Mathf.Max(max,b);
		float h,s,v;
		h=0;
		// Gray input has no hue, so h stays 0.
		if(max==min){
            h = 0;

		}
		else if(max==r  &&  g>b){
			// Red is the largest channel here. When g equals b, none of the branches match and h
			// stays 0, which is the correct hue; for example (255, 0, 0) gives h 0, s 255, v 255.
			h = 60*(g-b)*1.0f/(max-min);
		}
		else if(max==r  &&  g<b){
			h = 60*(g-b)*1.0f/(max-min)+360;
		}
		else if(max == g){
			// Green is the largest channel: (0, 255, 0) gives 60 * 0 / 1 + 120 = 120.
			h =h=60*(b-r)*1.0f/(max-min)+120;
		}
		else if(max == b){
			h =h=60*(r-g)*1.0f/(max-min)+240;
		}
		if(max == 0)
		{
			s=0;
		}
		else{
			s=(max-min)*1.0f/max;
		}
		v=max;
		// S and V scale from 0..1 to 0..255, and all three values are truncated by the int casts.
		return new ColorHSV((int)h,(int)(s*255),(int)(v*255));
	}
	/// <summary>
	/// Hsvs to rgb.
	/// </summary>
	/// <returns>The to rgb.</returns>
	/// <param name="hsv">Hsv.</param>
	public static ColorRGB HsvToRgb(ColorHSV hsv){
		// Maps 360 to 359 so the sector index below stays within 0..5; this changes the caller's
		// object.
		if (hsv.H == 360) {
			hsv.H = 359;
		}
		float r = 0,g = 0,b = 0;
		// Zero saturation means gray, so V is used directly as each channel.
		if (hsv.S == 0) {
			return new ColorRGB(hsv.V,hsv.V,hsv.V);
		}
		float s=hsv.S*1.0f/255;
		float v=hsv.V*1.0f/255;
		// i is the 60-degree sector and c the fraction into it. Example with H 90, S 255, V 255: i
		// is 1, c is 0.5, x is 0 and y is 0.5, giving (127, 255, 0).
		int i=(int)(hsv.H*1.0f/60);
		int f=hsv.H;
		float c = (f * 1.0f / 60) - i;
		float x = v * (1 - s);
		float y = v * (1.0f - (c * s));
		float z = v * (1.0f - ((1.0f - c) * s));

		switch (i)
		{
		case 0:
			r = v;
			g = z;
			b = x;
			break;

		case 1:
			r = y;
			g = v;
			b = x;
			break;

		case 2:
			r = x;
			g = v;
			b = z;
			break;

		case 3:
			r = x;
			g = y;
			b = v;
			break;

		case 4:
			r = z;
			g = x;
			b = v;
			break;

		case 5:
			r = v;
			g = x;
			b = y;
			break;
		}
		r*=255;
		g*=255;
		b*=255;
		// For in-range input every channel is already within 0..255, so these loops do not run.
		for(;r>255;r-=255){}
		for(;r<0;r+=255){}
		for(;g>255;g-=255){}
		for(;g<0;g+=255){}
		for(;b>255;b-=255){}
		for(;b<0;b+=255){}

		return new ColorRGB((int)r, (int)g, (int)b);
	}
	#endregion

}

/*
 * Static helpers that keep an index or a spline position in range. Indices are clamped or wrapped
 * into 0..len-1, and positions are wrapped or clamped according to the spline's wrap mode.
 */
using UnityEngine;

public class SplineUtil {

	public static int ClampIndex(int idx, int len) {
		if(idx < 0)				idx = 0;
		else if(idx > len - 1)	idx = len - 1;
		
		return idx;
	}
	
	public static int WrapIndex(int idx, int len) {
		if(idx < 0)				idx = (len + idx % len);
		else if(idx >= len - 1)	idx %= len;
		
		return idx;
	}
	
	public static float WrapPosition(BaseSpline.SplineWrapMode wrapmode, float pos, float len) {
		switch(wrapmode){
		case BaseSpline.SplineWrapMode.Loop:
			// This shifts pos by whole multiples of len. With len 10, pos -3 gives n 1 and a
			// result of 7, and pos 25 gives n 2 and a result of 5. Repeat below does the same.
			if(pos < 0f)		{ int n = (int)(-pos/len)+1; pos += n*len;	}
			else if(pos >= len)	{ int n = (int)(pos/len);	 pos -= n*len;  }
			break;
		case BaseSpline.SplineWrapMode.PingPong:
            if (pos < 0f) { int n = (int)(-pos / len) + 1; if (n % 2 == 0) pos += n * len; else pos = (len - (pos + n * len)); }
            else if (pos >= len) { int n = (int)(pos / len); if (n % 2 == 0) pos -= n * len; else pos = (len - (pos - n * len)); }
			
			break;
		case BaseSpline.SplineWrapMode.Repeat:
			if(pos < 0f)		{ int n = (int)(-pos/len)+1; pos += n*len;	}
			else if(pos >= len)	{ int n = (int)(pos/len);	 pos -= n*len;  }
			break;
		case BaseSpline.SplineWrapMode.Once:
			if(pos < 0f) 		pos = 0f;
			else if(pos > len)	pos = len;
			break;
		}
		
		return pos;
	}
}

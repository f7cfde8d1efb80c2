using UnityEngine.UI;
using UnityEngine;

public static class UtilityFunctions {

	//*****************************************************
	//=Title:RandomColor()==========================
	//=Describe:傳回一個隨機顏色，實際RGBA數值皆為0到1---
	//=Input:----------------------------
	//=Output:Color--
	//=Static:Global
	//*****************************************************
	public static Color RandomColor(){ 

		// Alpha defaults to 1, so the colour is always opaque.
		return new Color (Random.value, Random.value, Random.value); 

	}
	//END RandomColor()-------------------------------


	//***********************************************************************
	// Find the point of intersection between the lines p1 --> p2 and p3 --> p4
	//***********************************************************************
	public static bool LineIntersection (Vector2 p1, Vector2 p2,
	                                     Vector2 p3, Vector2 p4,
	                                     out Vector2 intersection)
	{
		intersection = new Vector2();
		float ax, bx, ay, by, cx, cy;
		float xLow, xHigh, yLow, yHigh;
		float alpha, beta, denom;
		
		// Bounding-box test first: if the x or y ranges of the two segments don't overlap, return
		// before the algebra.
		ax = p2.x - p1.x;
		bx = p3.x - p4.x;
		
		// Check for X overlap and Y overlap first like a square intersection before we do complex algebra.
		
		if(ax < 0)
		{
			xLow = p2.x;
			xHigh = p1.x;
		}
		else
		{
			xHigh = p2.x;
			xLow = p1.x;
		}
		
		// bx is p3.x - p4.x, so bx > 0 means p4 is the left end of the second segment.
		if(bx > 0)
		{
			if(xHigh < p4.x || p3.x < xLow )
				return false;
		}
		else
		{
			if(xHigh < p3.x || p4.x < xLow )
				return false;
		}
		
		
		// Do this again for y
		
		ay = p2.y - p1.y;
		by = p3.y - p4.y;

		if(ay < 0)
		{
			yLow = p2.y;
			yHigh = p1.y;
		}
		else
		{
			yHigh = p2.y;
			yLow = p1.y;
		}
		
		if(by > 0)
		{
			if(yHigh < p4.y || p3.y < yLow )
				return false;
		}
		else
		{
			if(yHigh < p3.y || p4.y < yLow )
				return false;
		}
		

		cx = p1.x - p3.x;
		cy = p1.y - p3.y;
		
		// alpha/denom and beta/denom are the positions along each segment and must lie in 0..1;
		// comparing against denom avoids dividing, and its sign picks the direction. Example:
		// (0,0)-(2,2) and (0,2)-(2,0) give alpha -4, denom -8, point (1,1).
		alpha = by * cx - bx * cy;
		denom = ay * bx - ax * by;
		
		if( denom > 0)
		{
			if(alpha < 0 || alpha > denom)
				return false;
		}
		else
		{
			if(alpha > 0 || alpha < denom)
				return false;
		}
		beta = ax * cy - ay * cx;
		if(denom > 0 )
		{
			if(beta < 0 || beta > denom)
				return false;
		}
		else
		{
			if(beta > 0 || beta < denom)
				return false;
		}
		
		// Check for parallel lines on denominator
		if(denom == 0)
		{
			return false;
		}
		
		
		// At the moment we know there IS an overlap
		// Now we must work out where that intersection is
		
		intersection.x = p1.x + (alpha * ax)/denom;
		
		intersection.y = p1.y + (alpha * ay)/denom;
		
		
		// return if we have an intersection point or not
		return true;
	}




	//***********************************************************************
	// Find the point of intersection between the lines p1 --> p2 and p3 --> p4 as seen in the
	// x-y plane (the screen); the point's z is taken along p1 --> p2 where they cross
	//***********************************************************************
	public static bool LineIntersectionPoint3D (Vector3 p1, Vector3 p2,
	                                            Vector3 p3, Vector3 p4,
	                                            out Vector3 intersection)
	{
		Vector2 point;
		intersection = new Vector3();
		if (!LineIntersection(p1, p2, p3, p4, out point))
			return false;

		Vector2 along = (Vector2)p2 - (Vector2)p1;
		float t = along.sqrMagnitude > 0 ? Vector2.Dot(point - (Vector2)p1, along) / along.sqrMagnitude : 0;
		intersection = new Vector3(point.x, point.y, p1.z + (p2.z - p1.z) * t);
		return true;
	}


	//***********************************************************************
	// SetImageAnimatorsColor
	//************************************************************************
	public static void SetImageAnimatorsColor(ImageAnimator[] imgAnimatorArray , Color color)
	{
		foreach(ImageAnimator imgAnimator in imgAnimatorArray){
			// Each element needs an Image on the same object.
			imgAnimator.GetComponent<Image>().color = color;
		}
	}

	//***********************************************************************
	// Show / Hide imageEffectArray
	//************************************************************************
	public static void ShowImageEffect(ImageAnimator[] imageEffectArray,bool bEnable)
	{
		foreach(ImageAnimator imgEffect in imageEffectArray){
			imgEffect.gameObject.SetActive(bEnable);
			// Play is called only when showing; hiding just deactivates.
			if(bEnable)
				imgEffect.Play();
		}
	}
}

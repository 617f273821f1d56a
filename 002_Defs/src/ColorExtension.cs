/*
 * Extension methods that return a changed copy of a Color. Color is a struct, so the caller's
 * value stays unchanged and the result must be assigned.
 */
using UnityEngine;

public static class ColorExtension
{
	// Setters

	public static Color SetRGB(this Color self, float r, float g, float b)
	{
		self.r = r;
		self.g = g;
		self.b = b;
		return self;
	}

	public static Color SetA(this Color self, float a)
	{
		self.a = a;
		return self;
	}
}

/*
 * Declares two enums: a quality level and a tonemapping mode.
 */
using UnityEngine;

namespace AmplifyColor
{
	public enum Quality
	{
		Mobile = 0,
		Standard
	}

	public enum Tonemapping
	{
		Disabled = 0,
		Photographic,
		FilmicHable,
		FilmicACES
	}
}

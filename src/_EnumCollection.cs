/*
 * Declares shared enums: tile types as bit flags with named two-bit combinations and an All value
 * that sets every bit, a level rating from None to Gold, and cube axes as flags.
 */
using UnityEngine;
using System;

[System.Flags]
public enum TQTileType
{
	None	= 0,
	// single:
	Water 	= 1 << 0,
	Land	= 1 << 1,
	Mountain = 1 << 2,
	Castle	= 1 << 3,
	Start	= 1 << 4,
	Grail	= 1 << 5,
	// mixes:
	Balloon = ( Water | Mountain ),
	Boat	= ( Water | Land ),
	Sleigh	= ( Land | Mountain ),
	// All:
	All			= ~0
};

public enum LevelRating
{
	None = 0,
	Bronze = 1,
	Silver = 2,
	Gold = 3
};
 
[System.Flags]

public enum CubeSide
{
	None	= 0,
	X = 1 << 0,
	Y = 1 << 1,
	Z = 1 << 2,
	All = X | Y | Z
}

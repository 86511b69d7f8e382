/// <summary>
/// Declares option enums, each backed by int, with every member given an explicit value starting at
/// 0 and counting up without gaps. The explicit numbers fix what each member converts to, so
/// casting a stored integer back yields the same member even if members are reordered in source.
/// Only MegaLoftColMode carries the Serializable attribute; the others rely on enums being
/// serializable by default.
/// </summary>
public enum IMGFormat : int
{
	Tga = 0,
	Jpg = 1,
}
public enum MegaAxis : int
{
	X = 0,
	Y = 1,
	Z = 2,
}
public enum MegaFollowMode : int
{
	Alpha = 0,
	Distance = 1,
}
public enum MegaFrameMethod : int
{
	Old = 0,
	New = 1,
}
public enum MegaHandleType : int
{
	Position = 0,
	Free = 1,
}
public enum MegaHoseSmooth : int
{
	SMOOTHALL = 0,
	SMOOTHNONE = 1,
	SMOOTHSIDES = 2,
	SMOOTHSEGS = 3,
}
public enum MegaHoseType : int
{
	Round = 0,
	Rectangle = 1,
	DSection = 2,
}
[System.Serializable]
public enum MegaLoftColMode : int
{
	Loft = 0,
	Path = 1,
}
public enum MegaLoftEaseType : int
{
	Sine = 0,
	Expo = 1,
	Circ = 2,
	Quad = 3,
	Cubic = 4,
	Quart = 5,
	Quint = 6,
	Back = 7,
	Square = 8,
	Lerp = 9,
}
public enum MegaLoftRuleType : int
{
	Start = 0,
	End = 1,
	Filler = 2,
	Regular = 3,
	Placed = 4,
}
public enum MegaLoftType : int
{
	Simple = 0,
	Complex = 1,
	Clone = 2,
	CloneRules = 3,
	CloneSimple = 4,
	CloneSpline = 5,
	CloneSplineRules = 6,
	CloneSplineSimple = 7,
	Scatter = 8,
	ScatterSimple = 9,
	ScatterSpline = 10,
	MultiMaterial = 11,
	MultiMaterialComplex = 12,
}
public enum MegaLoftUVOrigin : int
{
	SplineStart = 0,
	LoftStart = 1,
}
public enum MegaPlanarMode : int
{
	Normal = 0,
	Local = 1,
	World = 2,
}
public enum MegaRepeatMode : int
{
	Loop = 0,
	Clamp = 1,
	PingPong = 2,
	None = 3,
}
public enum MegaRopeSolverType : int
{
	Euler = 0,
	Verlet = 1,
}
public enum MegaRopeType : int
{
	Rope = 0,
	Chain = 1,
	Hose = 2,
	Object = 3,
}
public enum MegaShapeEase : int
{
	Linear = 0,
	Sine = 1,
}
public enum MegaWalkMode : int
{
	Alpha = 0,
	Distance = 1,
}
public enum MeshShapeType : int
{
	Fill = 0,
	Tube = 1,
	Box = 2,
	Ribbon = 3,
}

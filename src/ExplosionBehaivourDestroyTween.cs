/// <summary>
/// How a pooled effect leaves at the end of its life: at once, or shrinking to nothing first.
/// </summary>
public enum ExplosionBehaivourDestroyTween
{
	none,
	scaleToZero
}

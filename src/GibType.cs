/// <summary>
/// Kind of debris GibExplodeBehaviour.BlastGibs throws: human, zombie or shrapnel pieces.
/// </summary>
public enum GibType
{
	human,
	zombie,
	shapnel
}

/// <summary>
/// Adds no members; all behaviour comes from SingleDestructableCollection.
/// </summary>
public class DeadWoodMission : SingleDestructableCollection
{
    public DeadWoodMission()
    {
    }
}

// Stand-in for the game's Inventory: items held in a number of slots.
public class Inventory
{
    private readonly int slots;
    private int items;

    public Inventory(int slots)
    {
        this.slots = slots;
    }

    public void AddItem()
    {
        items++;
    }

    // The percent of slots used, 0 to 100.
    public float SlotsUsedPercentage()
    {
        return 100f * items / slots;
    }
}

using System;

public class FResourceEntry
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public FResourceEntry()
    {
        this.Maximum = -1;
    }

    public int ID
    {
        get
        {
            if (null == this.Type)
            {
                // -1 means no type has been assigned.
                return -1;
            }

            return this.Type.ID;
        }
    }

    public FResourceType Type
    {
        get;
        set;
    }

    /// <summary>
    /// The amount of this resource.
    /// </summary>
    public float Amount
    {
        get;
        set;
    }

    /// <summary>
    /// The maximum amount of the resource. Negative if not set.
    /// </summary>
    public float Maximum
    {
        get;
        set;
    }

    /// <summary>
    /// This is a shallow copy: Type is shared with the original, and only the numbers are copied.
    /// </summary>
    public FResourceEntry DeepCopy()
    {
        FResourceEntry entry = new FResourceEntry();
        entry.Type = this.Type;
        entry.Amount = this.Amount;
        entry.Maximum = this.Maximum;
        return entry;
    }
}

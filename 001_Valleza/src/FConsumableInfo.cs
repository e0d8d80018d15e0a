/// <summary>
/// Holds two integer counts and stores them as attributes of an XML element named after the
/// properties, reading them back with the same names.
/// </summary>
public class FConsumableInfo {
	public FConsumableInfo() {
	}

	public int Amount { get; set; }

	public int FreeAmount { get; set; }

	public void Save(System.Xml.XmlElement root) {
		root.AddAttribute(nameof(this.Amount), this.Amount);
		root.AddAttribute(nameof(this.FreeAmount), this.FreeAmount);
	}

	public void Load(System.Xml.XmlElement root) {
		// The current property value is passed along with each name when it is read back.
		this.Amount = root.GetAttrib(nameof(this.Amount), this.Amount);
		this.FreeAmount = root.GetAttrib(nameof(this.FreeAmount), this.FreeAmount);
	}
}

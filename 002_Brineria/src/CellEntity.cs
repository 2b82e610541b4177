using System;

/// <summary>
/// One stored map cell: its coordinates, the territory it belongs to (0 for none) and the build
/// zones it is in, one bit per AreaPurpose.
/// </summary>
[Serializable]
public class CellEntity
{
	public int x;
	public int y;
	public int territoryId;
	public int buildZones;

	public CellEntity(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}

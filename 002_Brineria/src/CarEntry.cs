/*
 * Serializable car record: name, ID, and male and female controller names.
 */
using System;

[Serializable]
public class CarEntry
{
    public string name;
    public string maleController;
    public string femaleController;
    public int carID;
}

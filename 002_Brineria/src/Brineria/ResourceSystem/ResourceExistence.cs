/*
 * A three-way existence answer, with Uncertain beside Yes and No.
 */
namespace Brineria.ResourceSystem
{
    public enum ResourceExistence : byte
    {
        No,
        Yes,
        Uncertain,
    }
}

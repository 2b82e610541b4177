namespace Brineria.ResourceSystem
{
}

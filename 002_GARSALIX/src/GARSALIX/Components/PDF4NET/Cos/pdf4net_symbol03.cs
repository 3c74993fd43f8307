namespace GARSALIX.Components.PDF4NET.Cos
{
}

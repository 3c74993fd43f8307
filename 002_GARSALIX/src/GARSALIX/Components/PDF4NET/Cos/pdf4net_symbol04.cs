using GARSALIX.Components.PDF4NET.Cos;
using GARSALIX.Components.PDF4NET.Security;

namespace GARSALIX.Components.PDF4NET.Cos
{
}

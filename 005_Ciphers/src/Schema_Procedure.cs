using MelmeTro;

namespace Ciphers
{
}

/*
 * Declares issuing a Token for a user Guid, checking token strings, and deleting tokens by integer
 * id.
 */
using System;
namespace dsCore.Seguridad
{
    public interface ITokenServices
    {
        Token GenerarToken(Guid idUsuario);

        bool ValidarToken(string tokenAut);

        bool EliminarToken(int tokenId);

        bool BorrarTokensUsuario(int userId);
    }
}

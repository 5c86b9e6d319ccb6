/*
 * Carries a user name with an optional integer user id.
 */
namespace dsCore.Seguridad
{
    public class User
    {
        public string NombreUsuario { get; set; }

        public int? IdUsuario { get; set; }
    }
}

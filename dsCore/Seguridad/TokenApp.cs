/*
 * Holds one process-wide dsJWToken in a static field that any caller may read or replace.
 */
namespace dsCore.Seguridad
{
    public sealed class TokenApp
    {
        private static dsJWToken _instancia;

        public static dsJWToken Instancia { 
            get { return _instancia; } 
            set { _instancia = value; }
        }
    }
}

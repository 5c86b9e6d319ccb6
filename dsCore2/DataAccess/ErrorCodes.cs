/*
 * Defines constant error codes: two stored as bytes, one as an int.
 */
namespace dsCore2.DataAccess
{
    internal static class ErrorCodes
    {
        public const byte ErrorValidacion = 1;
        public const byte ErrorConcurrencia = 2;
        public const int ErrorSqlProvocado = 50000;
    }
}

namespace dsCore.Seguridad
{
    /// <summary>
    /// Token de la aplicación que guarda TokenApp; esta parte del programa no le pide nada más.
    /// </summary>
    public class dsJWToken
    {
    }
}

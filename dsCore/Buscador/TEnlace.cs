namespace dsCore.Buscador
{
    /// <summary>
    /// Enum que describe los enlaces lógicos
    /// </summary>
    public enum TEnlace
    {
        /// <summary>
        /// This is the link used to join the field to the preceding condition. Y is the default.
        /// </summary>
        Y,
        O
    }

    /// <summary>
    /// Enum que describe los operadores de comparación
    /// </summary>
    public enum TOperador
    {
        /// <summary>
        /// Igual is the default operator for a new field.
        /// </summary>
        Igual,
        Distinto,
        Menor,
        Mayor,
        Comienza,
        Contiene,
        MenorOIgual,
        MayorOIgual,
        /// <summary>
        /// EsNulo and NoEsNulo compare against null and do not use Valor.
        /// </summary>
        EsNulo,
        NoEsNulo,
        Esta_En
    }
}

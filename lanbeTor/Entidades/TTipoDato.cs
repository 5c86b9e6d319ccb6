/*
 * Six data kinds; their underlying values follow declaration order from zero.
 */
using System;

namespace lanbeTor.Entidades
{
    public enum TTipoDato
    {
        String, Int, Guid, Boolean, Decimal, Fecha
    }
}

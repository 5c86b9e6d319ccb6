/*
 * Runs single-entity database work for a business entity type T through abstract hooks that
 * subclasses fill in. Each hook prepares the command held in the inherited _cmd field, the
 * director executes it, and then it calls the matching post hook. LeerUno reads one row into a new
 * T, Salvar chooses insert, update or delete from TransaccionRecibida, and SalvarXML reads through
 * the full-process hooks. Every path closes the database objects in a finally block, so a hook
 * must set up the command before it is executed.
 */
using dsCore.Tipos;
using System;
using System.Data.SqlClient;

namespace dsCore2.DataAccess
{
    public abstract class DataDirector<T> : BaseDataAccess
        where T : new()
    {
        /// <summary>
        /// Holds the entity being read or saved; LeerUno and SalvarXML replace it with a new
        /// instance before reading.
        /// </summary>
        protected T _entidadNegocio;

        protected abstract void InicializarParametrosComunes();
        protected abstract void InicializarParaRellenarEntidadNegocio();
        protected abstract void RellenarEntidadNegocio();
        protected abstract void InicializarParaInsercion();
        protected abstract void PostInsercion();
        protected abstract void InicializarParaModificacion();
        protected abstract void PostModificacion();
        protected abstract void InicializarParaBorrado();
        protected abstract void PostBorrado();
        protected abstract void InicializarParaProcesoCompleto();
        protected abstract void PostProcesoCompleto();

        public T EntidadNegocio { get => _entidadNegocio; set => _entidadNegocio = value; }
        /// <summary>
        /// Nullable, so when it is null or holds any value not tested in Salvar, Salvar does
        /// nothing.
        /// </summary>
        protected abstract TTipoTransaccion? TransaccionRecibida { get; }

        public DataDirector()
        {
        }

        public DataDirector(T entidadNegocio)
        {
            _entidadNegocio = entidadNegocio;
        }

        public virtual T LeerUno()
        {
            // An entity still to be inserted has no row to read, so default(T) is returned, which
            // is null for reference types.
            if (TransaccionRecibida == TTipoTransaccion.Insercion)
                return default;
            
            try
            {
                InicializarParaRellenarEntidadNegocio();
                // Any entity passed to the constructor is dropped here; if the reader finds no
                // row, the caller gets this empty new T.
                _entidadNegocio = CrearNuevaEntidadNegocio();
                _reader = SQLHelper.ExecuteReader(_cmd);

                // SQLHelper.ExecuteReader uses CommandBehavior.CloseConnection, so closing the
                // reader in the finally block also closes the connection.
                if (_reader.Read())
                {
                    RellenarEntidadNegocio();
                }
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }

            return _entidadNegocio;
        }

        public virtual void Salvar()
        {
            if (TransaccionRecibida == TTipoTransaccion.Insercion)
            {
                Insertar();
            }
            else if (TransaccionRecibida == TTipoTransaccion.Modificacion)
            {
                // Both update kinds reach the same Modificar method and its hooks.
                Modificar();
            }
            else if (TransaccionRecibida == TTipoTransaccion.ModificarSinCheckConcurrencia)
            {
                Modificar();
            }
            else if (TransaccionRecibida == TTipoTransaccion.Borrado)
            {
                Borrar();
            }

        }

        public virtual void SalvarXML()
        {
            try
            {
                InicializarParaProcesoCompleto();
                _entidadNegocio = CrearNuevaEntidadNegocio();
                _reader = SQLHelper.ExecuteReader(_cmd);
                RellenarEntidadCompleta();
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        protected virtual void Insertar()
        {
            try
            {
                InicializarParaInsercion();
                // The insert-specific hook runs before the common-parameter hook, and Borrar calls
                // only its own hook, skipping the common one.
                InicializarParametrosComunes();
                SQLHelper.ExecuteNonQuery(_cmd);
                PostInsercion();
            }
            catch (SqlException e)
            {
                // Only the insert path sends SqlException to ManejarExcepcionSql; in Modificar and
                // Borrar it reaches the caller.
                ManejarExcepcionSql(e);
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        protected virtual void Modificar()
        {
            try
            {
                InicializarParaModificacion();
                InicializarParametrosComunes();
                SQLHelper.ExecuteNonQuery(_cmd);
                PostModificacion();
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        protected virtual void Borrar()
        {
            try
            {
                InicializarParaBorrado();
                SQLHelper.ExecuteNonQuery(_cmd);
                PostBorrado();
            }
            finally
            {
                CerrarObjetosDeBaseDatos();
            }
        }

        protected virtual void RellenarEntidadCompleta()
        {
            // SalvarXML needs this method overridden, because the base version always throws.
            throw new Exception("Rellenar Entidad Completa No Implementado");
        }

        protected virtual T CrearNuevaEntidadNegocio()
        {
            // Relies on the new() constraint; override it to build the entity another way.
            return new T();
        }


    }
}

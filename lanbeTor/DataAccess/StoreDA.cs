/*
 * Declares a data-access class whose constructor sets up no connection.
 */
using dsCore2.DataAccess;
using Microsoft.Extensions.Configuration;

namespace lanbeTor.DataAccess
{
    public class StoreDA : BaseDataAccess
    {


        public StoreDA(IConfiguration configuration)
        {

        }
    }
}

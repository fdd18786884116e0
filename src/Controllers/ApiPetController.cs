/*
 * Forwards pushed pet property data to the shared pet control when one exists, and reports any
 * failure back to the caller as error code 1 with the exception message.
 */
using FPet.Global;
using FySystem.IO;
using FySystem.Net.LSTP.MC;
using System;

namespace FPet.Controllers
{
    public class ApiPetController : LSTPControllerBase
    {
        [LSTPApiAttribute]
        public void UpdateUIProperties(CSon data)
        {
            try
            {
                if(ProjUtils.CtlPet != null)
                    ProjUtils.CtlPet.ShowPetPropertiesFromApi(data);
            }
            catch (Exception ex)
            {
                this.Response.WriteError(1,ex.Message);
            }
        }
    }
}

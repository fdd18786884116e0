using FPet.Controls.Widget;
using FySystem.IO;
using FySystem.Net.LSTP.MC;

namespace FPet.Controllers
{
    public class ApiDinnerController : LSTPControllerBase
    {
        public static DinnerControl DinnerCtl { get; set; }

        [LSTPApiAttribute]
        public void PushLotteryResult(CSon lottery)
        {

        }
    }
}

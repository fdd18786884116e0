/*
 * Receives a pushed lottery result through the LSTP API and shows its name and remark in a message
 * box on the dinner control's UI thread.
 */
using FPet.Controls.Widget;
using FySystem.IO;
using FySystem.Net.LSTP.MC;
using System;
using System.Windows;

namespace FPet.Controllers
{
    public class ApiDinnerController : LSTPControllerBase
    {
        /// <summary>
        /// Assigned outside this class; while it is null, pushed results are dropped without any
        /// reply.
        /// </summary>
        public static DinnerControl DinnerCtl { get; set; }

        [LSTPApiAttribute]
        public void PushLotteryResult(CSon lottery)
        {
            try
            {
                if (DinnerCtl != null)
                    DinnerCtl.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show($"抽奖结果：{lottery["name"].StringValue}  {lottery["remark"].StringValue}");
                    });
            }
            catch (Exception ex)
            {
                // Any failure goes back to the caller as error code 1 with the exception text.
                this.Response.WriteError(1, ex.Message);
            }
        }
    }
}

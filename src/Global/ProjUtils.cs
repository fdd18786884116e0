/*
 * Static slots for the logged-in user, their pet stats and the main window's pet control.
 */
using FPet.Controls.Widget;
using Models.DTO;
using Models.Entities;

namespace FPet.Global
{
    public static class ProjUtils
    {
        public static User? User { get; set; }
        public static ClientProperties Pet { get; set; } = null!;
        public static PetControl? CtlPet { get; set; }
    }
}

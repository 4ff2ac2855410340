using System.Security.AccessControl;

namespace Rtx64Monitor
{
    public partial class App
    {
    }
}

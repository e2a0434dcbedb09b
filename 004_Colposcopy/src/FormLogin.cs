using System;
using System.Windows.Forms;

namespace Colposcopy
{
    /// <summary>
    /// The physician login (Mainform's field login). Its screen comes with the login job.
    /// </summary>
    public class FormLogin : System.Windows.Forms.Form
    {
    }
}

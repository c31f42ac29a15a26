/*
 * A name with an int ID, one entry of a combo box list.
 */
using System.Collections.Generic;

namespace TachiFox.GUI.ViewData.List
{
    internal class Status
    {

        #region Properties
     
        public string Name { get; set; }     
        public int ID { get; set; }  
        #endregion
    }
}

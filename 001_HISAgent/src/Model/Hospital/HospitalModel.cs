/*
 * Hospital name and code, held as public fields rather than properties.
 */
using System.Windows;

namespace HisAgent.Model.Hospital
{
    public class HospitalModel
    {
        public string name;
        public string code;


    }
}

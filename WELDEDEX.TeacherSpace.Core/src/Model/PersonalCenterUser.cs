/*
 * Serializable data holders for a personal-center user record and a subsystem entry. The system
 * entry carries a list of PersonalCenterNav objects in nav, along with its ids, names, logo and
 * URL.
 */
using System;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class PersonalCenterUser
    {
        public string id { get; set; }
        public string humanName { get; set; }
        public string unitId { get; set; }
        public string unitName { get; set; }
        public string cantonCode { get; set; }
        public string roleTypeId { get; set; }
        /// <summary>
        /// pressFlag is a bool and initFlag an int, while every other flag field in this class is a
        /// string.
        /// </summary>
        public bool pressFlag { get; set; }
        public string reviewStatus { get; set; }
        public string usernameInitFlag { get; set; }
        public string unitLogo { get; set; }
        public int initFlag { get; set; }
        public string unitType { get; set; }
        public string portraitId { get; set; }
        public string ipFlag { get; set; }
        public string seedUserFlag { get; set; }

        public string starTeacherLevel { get; set; }

        public string starTeacherFlag { get; set; }
    }

    [Serializable]
    public class PersonalCenterSystem
    {
        public string subSystemId { get; set; }
        public string subSystemName { get; set; }
        public string subSystemAlias { get; set; }
        public string subSystemLogo { get; set; }
        /// <summary>
        /// nav has no initializer, so it stays null until assigned.
        /// </summary>
        public List<PersonalCenterNav> nav { get; set; }
        /// <summary>
        /// visibleFlag is a long, not a bool, so it can hold more than two values.
        /// </summary>
        public long visibleFlag { get; set; }
        public string systemUrl { get; set; }
    }
}

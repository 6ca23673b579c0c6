/*
 * Supplies the plugin's identity to Grasshopper: name, icon, an empty description, a fixed Id,
 * author details and a version read from the built assembly.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace Components
{
    public class ComponentsInfo : GH_AssemblyInfo
    {
        public override string Name 
        { 
            get { return "BodyAnalytics"; } 
        }

        public override Bitmap Icon 
        { 
            get { return Properties.Resources.SUMLOGO; } 
        }

        public override string Description 
        { 
            get { return ""; } 
        }

        public override Guid Id 
        { 
            get { return new Guid("2bbe32fd-17d0-4cdd-b973-6a017f4dfbc8"); } 
        }

        public override string AuthorName 
        { 
            get { return "Example Design Research Group"; } 
        }

        public override string AuthorContact 
        { 
            get { return "contact@lab.example"; } 
        }

        /// <summary>
        /// The version comes from assembly metadata at run time, so it follows whatever the build
        /// sets rather than a string kept here.
        /// </summary>
        public override string AssemblyVersion
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }
    }
}

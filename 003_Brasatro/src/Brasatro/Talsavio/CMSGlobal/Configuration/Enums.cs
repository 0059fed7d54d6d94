namespace Brasatro.Talsavio.CMSGlobal.Configuration
{
    /// <summary>
    /// Enum that describes what type of object should be returned by the Discipline object
    /// </summary>
    public enum DisciplineReturnType
    {
        /// <summary>
        /// Returns a string object representing the code property of a discipline
        /// </summary>
        Code,
        /// <summary>
        /// Returns a string object representing the name property of a discipline
        /// </summary>
        Name,
        /// <summary>
        /// Returns a CmsFile obect representing one of the files of the discipline.
        /// Currently it can only return the ConfigurationFile, the ConfigurationTemplat,
        /// the drawing and the revit cv
        /// </summary>
        File
    }

    /// <summary>
    /// Which type of file should be used to initiate a write creation operation 
    /// </summary>
    public enum FileOperationFileType
    {
        /// <summary>
        /// Clash Configuration XML file
        /// </summary>
        ConfigurationFile,
        /// <summary>
        /// Clash Configuration Templat XML file
        /// </summary>
        ConfigurationTemplate,
        /// <summary>
        /// Engineering Drawig file
        /// </summary>
        Drawing,
        /// <summary>
        /// Revit file
        /// </summary>
        Revit
    }
}

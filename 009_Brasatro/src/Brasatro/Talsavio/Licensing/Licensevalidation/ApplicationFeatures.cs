namespace Brasatro.Talsavio.Licensing.Licensevalidation
{
    /// <summary>
    /// The features a licence can hold; each value is the feature's id inside the licence.
    /// The palette tiers rise from CMSClashViewer to CMSClashBIM, so a check that considers higher features
    /// accepts a higher tier for a lower one. No feature has the value 0.
    /// </summary>
    public enum ApplicationFeatures
    {
        CMSClashViewer = 1,
        CMSClashStandard = 2,
        CMSClashProfessional = 3,
        CMSClashEnterprise = 4,
        CMSClashBIM = 5,
        AdvancedConfigWindow = 6,
        TalsavioClashAnaltyicsUI = 7,
        Concurrent_CMS = 8,
        ManagementFeature = 9,
        DataManagement = 10,
        AutoIsolation = 11,
        RibbonTabControl = 12,
        EnableUpdateProject = 13,
        StartClashManagerMenu = 14,
        Auto_update = 15,
        FEATURE_REVIEW_CHANGES = 16,
        cmsNWCMSReports = 17,
        Protection = 18
    }
}

namespace Migration.Classes
{
    /// <summary>
    /// The source site's counts, set by MigrationService from the export service's statistics and
    /// logged by the import sections.
    /// </summary>
    public static class MigrationStatistics
    {
        public static int RolesCount;
        public static int UsersCount;
        public static int ImageLibrariesCount;
        public static int DocumentLibrariesCount;
        public static int VideoLibrariesCount;
        public static int GenericContentsCount;
        public static int NewsCount;
        public static int BlogsCount;
        public static int BlogPostsCount;
        public static int EventsCount;
        public static int ThemesCount;
        public static int TemplatesCount;
        public static int PagesCount;
    }
}

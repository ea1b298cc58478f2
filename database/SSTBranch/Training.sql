-- The Training area's data in the branch database: its courses, course plans, registrations and trainers go through the
-- client's Training web API; the branch keeps only the setting its course screen reads by key (the highest level a
-- course may have).
INSERT INTO ConfigParameter (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
SELECT v.ConfigKey, v.ConfigValue, v.ConfigCategoryCode, v.DescriptionAr, v.DescriptionEn FROM (VALUES
    (N'TRNGMaximumCourseLevel', N'5', 1, N'أعلى مستوى للدورة', N'Highest level of a course')
) AS v (ConfigKey, ConfigValue, ConfigCategoryCode, DescriptionAr, DescriptionEn)
WHERE NOT EXISTS (SELECT 1 FROM ConfigParameter p WHERE p.ConfigKey = v.ConfigKey)
GO

namespace CongregationDirectoryManager.Core.Localization
{
    /// <summary>
    /// Zapewnia dostęp do lokalizowanych zasobów tekstowych aplikacji.
    /// </summary>
    public static partial class Strings
    {
        /// <summary>Tekst szczegółowy tooltipa do opcji sortowania listy dokumentów.</summary>
        public static string DocumentsSortTooltip => Get(nameof(DocumentsSortTooltip));

        /// <summary>Tekst szczegółowy tooltipa do pływającego splittera miniatur dokumentów.</summary>
        public static string DocumentsSplitterTooltip => Get(nameof(DocumentsSplitterTooltip));

        /// <summary>Format ostrzeżenia startowego o dokumentach wymagających ponownego przetworzenia</summary>
        public static string DocumentsStartupWarningFormat => Get(nameof(DocumentsStartupWarningFormat));

        /// <summary>Format statusu przeglądarki dokumentów</summary>
        public static string DocumentsStatusFormat => Get(nameof(DocumentsStatusFormat));

        /// <summary>Format zużycia miejsca na dokumenty</summary>
        public static string DocumentsStorageFormat => Get(nameof(DocumentsStorageFormat));

        /// <summary>
        /// Search help item for the date range syntax. The key comes from nameof, so renaming this
        /// property also changes the resource key it reads, and the resource entry must be renamed
        /// with it.
        /// </summary>
        public static string DocumentsSyntaxDateRange => Get(nameof(DocumentsSyntaxDateRange));

        /// <summary>Notka w oknie pomocy składni wyszukiwania dokumentów.</summary>
        public static string DocumentsSyntaxFallbackNote => Get(nameof(DocumentsSyntaxFallbackNote));

        /// <summary>Pojedyncza pozycja wykrywalnej sekcji pomocy składni wyszukiwania dokumentów.</summary>
        public static string DocumentsSyntaxFields => Get(nameof(DocumentsSyntaxFields));

        /// <summary>Pojedyncza pozycja wykrywalnej sekcji pomocy składni wyszukiwania dokumentów.</summary>
        public static string DocumentsSyntaxFuzzy => Get(nameof(DocumentsSyntaxFuzzy));

        /// <summary>Pojedyncza pozycja wykrywalnej sekcji pomocy składni wyszukiwania dokumentów.</summary>
        public static string DocumentsSyntaxInflection => Get(nameof(DocumentsSyntaxInflection));

        /// <summary>Pojedyncza pozycja wykrywalnej sekcji pomocy składni wyszukiwania dokumentów.</summary>
        public static string DocumentsSyntaxNoDiacritics => Get(nameof(DocumentsSyntaxNoDiacritics));

        /// <summary>
        /// Search help item for the operator syntax, one entry among the others in the document
        /// search syntax section. Like every property here, it calls Get again on each read and
        /// keeps no copy of the text.
        /// </summary>
        public static string DocumentsSyntaxOperators => Get(nameof(DocumentsSyntaxOperators));

        /// <summary>Pojedyncza pozycja wykrywalnej sekcji pomocy składni wyszukiwania dokumentów.</summary>
        public static string DocumentsSyntaxPhrase => Get(nameof(DocumentsSyntaxPhrase));

        /// <summary>Pojedyncza pozycja wykrywalnej sekcji pomocy składni wyszukiwania dokumentów.</summary>
        public static string DocumentsSyntaxPrefix => Get(nameof(DocumentsSyntaxPrefix));

        /// <summary>Format pojedynczego wiersza tooltipa węzła drzewa tagów</summary>
        public static string DocumentsTagNodeTooltipFormat => Get(nameof(DocumentsTagNodeTooltipFormat));

        /// <summary>Etykieta statusu przetwarzania dokumentu: zakończony</summary>
        public static string DocumentStatusDone => Get(nameof(DocumentStatusDone));

        /// <summary>Status zakończony, ale z tekstem niskiej jakości.</summary>
        public static string DocumentStatusDoneLowQuality => Get(nameof(DocumentStatusDoneLowQuality));

        /// <summary>Etykieta statusu przetwarzania dokumentu: błąd</summary>
        public static string DocumentStatusFailed => Get(nameof(DocumentStatusFailed));

        /// <summary>Etykieta statusu przetwarzania dokumentu: oczekujący</summary>
        public static string DocumentStatusPending => Get(nameof(DocumentStatusPending));

        /// <summary>Etykieta statusu przetwarzania dokumentu: w toku</summary>
        public static string DocumentStatusRunning => Get(nameof(DocumentStatusRunning));

        /// <summary>Format etykiety statusu przetwarzania w toku z wartością procentową postępu</summary>
        public static string DocumentStatusRunningProgressFormat => Get(nameof(DocumentStatusRunningProgressFormat));

        /// <summary>Tekst szczegółowy tooltipa do przycisku przełączającego widoczność panelu filtrów dokumentów.</summary>
        public static string DocumentsToggleFiltersTooltip => Get(nameof(DocumentsToggleFiltersTooltip));

        /// <summary>Etykieta węzła drzewa tagów oznaczającego dokumenty bez żadnej etykiety</summary>
        public static string DocumentsUntaggedNode => Get(nameof(DocumentsUntaggedNode));

        /// <summary>Tekst szczegółowy tooltipa węzła „bez etykiety”.</summary>
        public static string DocumentsUntaggedNodeTooltip => Get(nameof(DocumentsUntaggedNodeTooltip));

        /// <summary>Liczba mnoga dokumentów (kilka)</summary>
        public static string DocumentsWordFew => Get(nameof(DocumentsWordFew));

        /// <summary>Liczba mnoga dokumentów (wiele)</summary>
        public static string DocumentsWordMany => Get(nameof(DocumentsWordMany));

        /// <summary>Liczba pojedyncza dokumentów (1 dokument)</summary>
        public static string DocumentsWordOne => Get(nameof(DocumentsWordOne));

        /// <summary>Nagłówek zakładki podglądu PDF w przeglądarce dokumentów</summary>
        public static string DocumentTabPreview => Get(nameof(DocumentTabPreview));

        /// <summary>Nagłówek zakładki tekstu dokumentu.</summary>
        public static string DocumentTabText => Get(nameof(DocumentTabText));

        /// <summary>Format nagłówka zakładki tekstu dokumentu.</summary>
        public static string DocumentTabTextFormat => Get(nameof(DocumentTabTextFormat));

        /// <summary>Placeholder pola dodawania etykiety do wybranego dokumentu.</summary>
        public static string DocumentTagAddPlaceholder => Get(nameof(DocumentTagAddPlaceholder));

        /// <summary>Tekst szczegółowy tooltipa dodania etykiety do wybranego dokumentu.</summary>
        public static string DocumentTagAddTooltip => Get(nameof(DocumentTagAddTooltip));

        /// <summary>Komunikat o braku rozpoznanego tekstu w zakładce Tekst w stanie zakończonym</summary>
        public static string DocumentTextEmptyDone => Get(nameof(DocumentTextEmptyDone));

        /// <summary>Komunikat o oczekiwaniu na ekstrakcję tekstu w zakładce Tekst w stanie pending/running</summary>
        public static string DocumentTextEmptyPending => Get(nameof(DocumentTextEmptyPending));

        /// <summary>
        /// Body of the banner for a document shown as text only. It pairs with
        /// DocumentTextOnlyBannerTitle, and each is read by its own key.
        /// </summary>
        public static string DocumentTextOnlyBannerText => Get(nameof(DocumentTextOnlyBannerText));

        /// <summary>
        /// Title of the banner for a document shown as text only. The key is the property name, so
        /// this and DocumentTextOnlyBannerText must keep matching names in the resources.
        /// </summary>
        public static string DocumentTextOnlyBannerTitle => Get(nameof(DocumentTextOnlyBannerTitle));

        /// <summary>
        /// Long form of the text only marker, next to DocumentTextOnlyShort. The two are separate
        /// keys, so changing one text leaves the other as it was.
        /// </summary>
        public static string DocumentTextOnlyLong => Get(nameof(DocumentTextOnlyLong));

        /// <summary>
        /// Short form of the text only marker. Each access runs a new lookup through Get.
        /// </summary>
        public static string DocumentTextOnlyShort => Get(nameof(DocumentTextOnlyShort));

        /// <summary>Komunikat o ponownym indeksowaniu tekstu dokumentu</summary>
        public static string DocumentTextReindexed => Get(nameof(DocumentTextReindexed));

        /// <summary>Etykieta suwaka miniatur dokumentów</summary>
        public static string DocumentThumbnailLabel => Get(nameof(DocumentThumbnailLabel));

        /// <summary>Format pojedynczego wiersza tooltipa kolumny statusu listy dokumentów</summary>
        public static string DocumentTooltipStatusFormat => Get(nameof(DocumentTooltipStatusFormat));

        /// <summary>
        /// Long name of the document unit, read under its own key. It sits alongside
        /// DocumentUnitDocShort.
        /// </summary>
        public static string DocumentUnitDocLong => Get(nameof(DocumentUnitDocLong));

        /// <summary>
        /// Short name of the document unit. The Long and Short pairs in this group are separate
        /// keys and are not derived from each other.
        /// </summary>
        public static string DocumentUnitDocShort => Get(nameof(DocumentUnitDocShort));

        /// <summary>
        /// Name of the file unit, read by the key DocumentUnitFile.
        /// </summary>
        public static string DocumentUnitFile => Get(nameof(DocumentUnitFile));

        /// <summary>Format licznika wyników wyszukiwania</summary>
        public static string DocumentUnitHitCountFormat => Get(nameof(DocumentUnitHitCountFormat));

        /// <summary>
        /// Format for a unit label. Any placeholders in the resource text are filled by the caller,
        /// so the arguments passed must match what the text expects.
        /// </summary>
        public static string DocumentUnitLabelFormat => Get(nameof(DocumentUnitLabelFormat));

        /// <summary>
        /// Long name of the page unit, paired with DocumentUnitPageShort.
        /// </summary>
        public static string DocumentUnitPageLong => Get(nameof(DocumentUnitPageLong));

        /// <summary>
        /// Short name of the page unit, read under its own key.
        /// </summary>
        public static string DocumentUnitPageShort => Get(nameof(DocumentUnitPageShort));

        /// <summary>
        /// Name of the sheet unit, read by the key DocumentUnitSheet.
        /// </summary>
        public static string DocumentUnitSheet => Get(nameof(DocumentUnitSheet));

        /// <summary>
        /// Name of the slide unit, read by the key DocumentUnitSlide.
        /// </summary>
        public static string DocumentUnitSlide => Get(nameof(DocumentUnitSlide));

        /// <summary>Etykieta suwaka zoom podglądu dokumentu</summary>
        public static string DocumentZoomLabel => Get(nameof(DocumentZoomLabel));

        /// <summary>Napis informujący o operacjach w tle, których przerwanie mogłoby spowodować zamknięcie programu</summary>
        public static string DoNotCloseApp => Get(nameof(DoNotCloseApp));

        /// <summary>Napis informujący o tym, żeby nie zamykać programu podczas tworzenia kopii bezpieczeństwa</summary>
        public static string DoNotCloseAppDuringBackup => Get(nameof(DoNotCloseAppDuringBackup));

        /// <summary>Napis informujący, żeby nie zamykać programu podczas generowania dokumentu</summary>
        public static string DoNotCloseAppDuringDocGeneration => Get(nameof(DoNotCloseAppDuringDocGeneration));

        /// <summary>Napis informujący o tym, żeby nie zamykać programu podczas eksportowania</summary>
        public static string DoNotCloseAppDuringExport => Get(nameof(DoNotCloseAppDuringExport));

        /// <summary>Napis informujący o tym, żeby nie zamykać programu podczas generowania formularza</summary>
        public static string DoNotCloseAppDuringFormGeneration => Get(nameof(DoNotCloseAppDuringFormGeneration));

        /// <summary>Napis informujący o tym, żeby nie zamykać programu podczas importu</summary>
        public static string DoNotCloseAppDuringImport => Get(nameof(DoNotCloseAppDuringImport));

        /// <summary>Napis informujący o tym, żeby nie zamykać programu podczas tworzenia plików</summary>
        public static string DoNotCloseAppDuringSheetGeneration => Get(nameof(DoNotCloseAppDuringSheetGeneration));

        /// <summary>Hint shown on the drop target for dragging publishers.</summary>
        public static string DragPublishersHereHint => Get(nameof(DragPublishersHereHint));

        /// <summary>Text shown in the drop zone for sheets</summary>
        public static string DragSheetsHere => Get(nameof(DragSheetsHere));

        /// <summary>Instruction message to user about how to handle duplicate publishers during import</summary>
        public static string DuplicateChooseActionHint => Get(nameof(DuplicateChooseActionHint));

        /// <summary>Wskazówka pod przełącznikiem edytowalnego formularza kontaktowego (gdy wyłączony).</summary>
        public static string EditableContactPdfHintOff => Get(nameof(EditableContactPdfHintOff));

        /// <summary>Wskazówka pod przełącznikiem edytowalnego formularza kontaktowego (gdy włączony).</summary>
        public static string EditableContactPdfHintOn => Get(nameof(EditableContactPdfHintOn));

        /// <summary>Etykieta przełącznika edytowalnego formularza kontaktowego.</summary>
        public static string EditableContactPdfLabel => Get(nameof(EditableContactPdfLabel));

        /// <summary>Notka na podsumowaniu eksportu, gdy wygenerowany został edytowalny formularz kontaktowy.</summary>
        public static string EditableContactPdfResultNote => Get(nameof(EditableContactPdfResultNote));

        /// <summary>Tooltip przycisku „edytuj” kontakt wskazanego głosiciela</summary>
        public static string EditContactDataTooltip => Get(nameof(EditContactDataTooltip));

        /// <summary>Tekst szczegółowy tooltipa edycji osoby do kontaktu awaryjnego.</summary>
        public static string EditEmergencyContactTooltip => Get(nameof(EditEmergencyContactTooltip));

        /// <summary>Tekst szczegółowy tooltipa.</summary>
        public static string EditPioneerPeriodAndRemarksTooltip => Get(nameof(EditPioneerPeriodAndRemarksTooltip));

        /// <summary>Tekst szczegółowy tooltipa dla przycisku edycji danych formularza S-21 wskazanego głosiciela</summary>
        public static string EditS21DataTooltip => Get(nameof(EditS21DataTooltip));

        /// <summary>Tooltip edycji sekcji opisowej.</summary>
        public static string EditSectionTooltip => Get(nameof(EditSectionTooltip));

        /// <summary>Tekst szczegółowy tooltipa przycisków edycji.</summary>
        public static string EditTooltip => Get(nameof(EditTooltip));

        /// <summary>Etykieta pola poczty elektronicznej</summary>
        public static string EmailLabel => Get(nameof(EmailLabel));

        /// <summary>Placeholder pola poczty elektronicznej</summary>
        public static string EmailPlaceholder => Get(nameof(EmailPlaceholder));

        /// <summary>Etykieta osoby do kontaktu awaryjnego w sekcji opisowej grupy.</summary>
        public static string EmergencyContact => Get(nameof(EmergencyContact));

        /// <summary>Podpowiedź tabeli osób do kontaktu awaryjnego.</summary>
        public static string EmergencyContactHint => Get(nameof(EmergencyContactHint));

        /// <summary>Nagłówek kolumny tabeli „Osoba do kontaktu awaryjnego”.</summary>
        public static string EmergencyContactLabel => Get(nameof(EmergencyContactLabel));

        /// <summary>Wartość puste</summary>
        public static string EmptyShort => Get(nameof(EmptyShort));

        /// <summary>Etykieta przełącznika szyfrowania PDF</summary>
        public static string EncryptionLabel => Get(nameof(EncryptionLabel));

        /// <summary>Placeholder pola hasła szyfrowania</summary>
        public static string EnterPasswordPlaceholder => Get(nameof(EnterPasswordPlaceholder));

        /// <summary>Napis z informacją, że nie zmodyfikowano plików Excel</summary>
        public static string ExcelFilesNotModified => Get(nameof(ExcelFilesNotModified));

        /// <summary>Notka na podsumowaniu, gdy pliki Excel nie zostały zmodyfikowane, a zmiany zapisano w bazie danych</summary>
        public static string ExcelNotModifiedDbOnlyNote => Get(nameof(ExcelNotModifiedDbOnlyNote));

        /// <summary>Notka na podsumowaniu eksportu, gdy pliki Excel nie zostały zmodyfikowane</summary>
        public static string ExcelNotModifiedResultNote => Get(nameof(ExcelNotModifiedResultNote));

        /// <summary>Nazwa kategorii filtra plików Excel w oknie wyboru pliku</summary>
        public static string ExcelSheetFilterName => Get(nameof(ExcelSheetFilterName));

        /// <summary>Nazwa akcji rozwinięcia wszystkich grup</summary>
        public static string ExpandAllAction => Get(nameof(ExpandAllAction));

        /// <summary>Tooltip przełącznika rozwijania/zwijania grup</summary>
        public static string ExpandCollapseTooltip => Get(nameof(ExpandCollapseTooltip));

        /// <summary>Nazwa automatyzacji przycisku rozwijania grup kartoteki.</summary>
        public static string ExpandKartotekaAutomationName => Get(nameof(ExpandKartotekaAutomationName));

        /// <summary>Nazwa automatyzacji przycisku rozwijania sekcji zakładów karnych.</summary>
        public static string ExpandPrisonFacilitiesAutomationName => Get(nameof(ExpandPrisonFacilitiesAutomationName));

        /// <summary>Nazwa automatyzacji przycisku rozwijania sekcji sprawozdań ze służby.</summary>
        public static string ExpandServiceReportsAutomationName => Get(nameof(ExpandServiceReportsAutomationName));

        /// <summary>Tekst elementu menu eksportu na wizytę nadzorcy obwodu</summary>
        public static string ExportCircuitVisitMenuItem => Get(nameof(ExportCircuitVisitMenuItem));

        /// <summary>Nagłówek do opisu w oknie eksportu danych</summary>
        public static string ExportCompleteIntro => Get(nameof(ExportCompleteIntro));

        /// <summary>Tekst elementu menu eksportu danych kontaktowych głosicieli</summary>
        public static string ExportContactsMenuItem => Get(nameof(ExportContactsMenuItem));

        /// <summary>Format statusu liczby wyeksportowanych kart głosicieli</summary>
        public static string ExportedCardsProgressFormat => Get(nameof(ExportedCardsProgressFormat));

        /// <summary>Format statusu liczby grup z wyeksportowanymi informacjami kontaktowymi (pliki rozdzielone)</summary>
        public static string ExportedContactsMultiFileFormat => Get(nameof(ExportedContactsMultiFileFormat));

        /// <summary>Format statusu liczby wyeksportowanych informacji o kontaktach dla głosicieli</summary>
        public static string ExportedContactsProgressFormat => Get(nameof(ExportedContactsProgressFormat));

        /// <summary>Format statusu liczby grup z wyeksportowanymi informacjami kontaktowymi (jeden plik)</summary>
        public static string ExportedContactsSingleFileFormat => Get(nameof(ExportedContactsSingleFileFormat));

        /// <summary>Etykieta statusu liczby wyeksportowanych kart S-21.</summary>
        public static string ExportedS21CardsLabel => Get(nameof(ExportedS21CardsLabel));

        /// <summary>Format statusu liczby wyeksportowanych formularzy S-21</summary>
        public static string ExportedS21Format => Get(nameof(ExportedS21Format));

        /// <summary>Tytuł komunikatu o błędzie przy próbie eksportu</summary>
        public static string ExportErrorTitle => Get(nameof(ExportErrorTitle));

        /// <summary>Status bar message shown while exporting contact data</summary>
        public static string ExportingContactsTitle => Get(nameof(ExportingContactsTitle));

        /// <summary>Tytuł komunikatu statusu podczas eksportu kartoteki do plików.</summary>
        public static string ExportingKartotekaTitle => Get(nameof(ExportingKartotekaTitle));

        /// <summary>Komunikat statusu podczas eksportu danych do plików</summary>
        public static string ExportingTitle => Get(nameof(ExportingTitle));

        /// <summary>Tekst elementu menu eksportu kartoteki.</summary>
        public static string ExportKartotekaMenuItem => Get(nameof(ExportKartotekaMenuItem));

        /// <summary>Nazwa akcji dla menu eksportu</summary>
        public static string ExportMenuAction => Get(nameof(ExportMenuAction));

        /// <summary>Nagłówek w menu eksportu danych</summary>
        public static string ExportMenuLabel => Get(nameof(ExportMenuLabel));

        /// <summary>Hint dla ekranu eksportu danych</summary>
        public static string ExportMenuTooltip => Get(nameof(ExportMenuTooltip));

        /// <summary>Tytuł komunikatu po eksporcie plików</summary>
        public static string ExportResultTitle => Get(nameof(ExportResultTitle));

        /// <summary>Nagłówek sekcji eksportu formularza S-21</summary>
        public static string ExportS21 => Get(nameof(ExportS21));

        /// <summary>Tekst przycisku eksportu formularzy S-21</summary>
        public static string ExportS21ButtonLabel => Get(nameof(ExportS21ButtonLabel));

        /// <summary>Tytuł okna eksportu S-21</summary>
        public static string ExportS21DialogTitle => Get(nameof(ExportS21DialogTitle));

        /// <summary>Format komunikatu o błędzie eksportu S-21</summary>
        public static string ExportS21ErrorFormat => Get(nameof(ExportS21ErrorFormat));

        /// <summary>Tekst szczegółowy tooltipa</summary>
        public static string ExportS21Tooltip => Get(nameof(ExportS21Tooltip));

        /// <summary>Tekst elementu menu eksportu formularzy S-88.</summary>
        public static string ExportS88MenuItem => Get(nameof(ExportS88MenuItem));

        /// <summary>
        /// Label for the external publishers entry. The key is taken from nameof, so renaming this
        /// property breaks the lookup unless the resource key is renamed as well.
        /// </summary>
        public static string ExternalPublishersEntryLabel => Get(nameof(ExternalPublishersEntryLabel));

        /// <summary>Format liczby rekordów, których nie udało się utworzyć</summary>
        public static string FailedToCreateCountFormat => Get(nameof(FailedToCreateCountFormat));

        /// <summary>Format nagłówka listy problematycznych wpisów</summary>
        public static string FailuresCountFormat => Get(nameof(FailuresCountFormat));

        /// <summary>Format liczby problematycznych wpisów</summary>
        public static string FailuresCountInlineFormat => Get(nameof(FailuresCountInlineFormat));

        /// <summary>Adres zamieszkania</summary>
        public static string FieldAddress => Get(nameof(FieldAddress));

        /// <summary>Wiek</summary>
        public static string FieldAge => Get(nameof(FieldAge));

        /// <summary>Data chrztu</summary>
        public static string FieldBaptismDate => Get(nameof(FieldBaptismDate));

        /// <summary>Lata od chrztu (kobieta)</summary>
        public static string FieldBaptizedYearsFemale => Get(nameof(FieldBaptizedYearsFemale));

        /// <summary>Lata od chrztu (mężczyzna)</summary>
        public static string FieldBaptizedYearsMale => Get(nameof(FieldBaptizedYearsMale));

        /// <summary>Lata od chrztu (płeć nieustalona)</summary>
        public static string FieldBaptizedYearsUnknownGender => Get(nameof(FieldBaptizedYearsUnknownGender));

        /// <summary>Data urodzenia</summary>
        public static string FieldBirthDate => Get(nameof(FieldBirthDate));

        /// <summary>Format komunikatu przy konflikcie wartości pola</summary>
        public static string FieldConflictFormat => Get(nameof(FieldConflictFormat));

        /// <summary>Format komunikatu o liczbie niezaimportowanych pól</summary>
        public static string FieldDroppedFormat => Get(nameof(FieldDroppedFormat));

        /// <summary>Nazwa pola adresów poczty elektronicznej</summary>
        public static string FieldEmailAddresses => Get(nameof(FieldEmailAddresses));

        /// <summary>Nazwa pola numerów telefonów</summary>
        public static string FieldPhoneNumbers => Get(nameof(FieldPhoneNumbers));

        /// <summary>Format wyboru pól do zapisania</summary>
        public static string FieldsToSaveFormat => Get(nameof(FieldsToSaveFormat));

        /// <summary>Etykieta wyboru pól do zapisania przy konflikcie</summary>
        public static string FieldsToSaveLabel => Get(nameof(FieldsToSaveLabel));

        /// <summary>Liczba mnoga pola</summary>
        public static string FieldWordFew => Get(nameof(FieldWordFew));

        /// <summary>Liczba mnoga pola</summary>
        public static string FieldWordMany => Get(nameof(FieldWordMany));

        /// <summary>Liczba pojedyncza pola</summary>
        public static string FieldWordSingular => Get(nameof(FieldWordSingular));

        /// <summary>Format etykiety pliku z dwukropkiem</summary>
        public static string FileColonFormat => Get(nameof(FileColonFormat));

        /// <summary>Podpowiedź przy włączeniu szyfrowania plików</summary>
        public static string FileEncryptedHint => Get(nameof(FileEncryptedHint));

        /// <summary>Nagłówek przy wyborze formatu plików do zapisu</summary>
        public static string FileFormatLabel => Get(nameof(FileFormatLabel));

        /// <summary>Napis z informacją, że pliki nie zostały zmodyfikowane</summary>
        public static string FilesNotModified => Get(nameof(FilesNotModified));

        /// <summary>Notka na podsumowaniu, gdy pliki nie zostały zmodyfikowane, a zmiany zapisano w bazie danych</summary>
        public static string FilesNotModifiedDbOnlyNote => Get(nameof(FilesNotModifiedDbOnlyNote));

        /// <summary>Notka na podsumowaniu eksportu, gdy pliki nie zostały zmodyfikowane</summary>
        public static string FilesNotModifiedResultNote => Get(nameof(FilesNotModifiedResultNote));

        /// <summary>Format statusu podsumowującego gdzie zapisano pliki</summary>
        public static string FilesSavedInFormat => Get(nameof(FilesSavedInFormat));

        /// <summary>Liczba mnoga pliku</summary>
        public static string FilesWordFew => Get(nameof(FilesWordFew));

        /// <summary>Liczba mnoga pliku</summary>
        public static string FilesWordMany => Get(nameof(FilesWordMany));

        /// <summary>Liczba pojedyncza pliku</summary>
        public static string FilesWordSingular => Get(nameof(FilesWordSingular));

        /// <summary>Etykieta przełącznika sortowania głosicieli alfabetycznego w sekcji Filtry</summary>
        public static string FilterAlphabetical => Get(nameof(FilterAlphabetical));

        /// <summary>Tekst szczegółowy tooltipa sortowania alfabetycznego.</summary>
        public static string FilterAlphabeticalTooltip => Get(nameof(FilterAlphabeticalTooltip));

        /// <summary>Etykieta filtra grupy</summary>
        public static string FilterByGroup => Get(nameof(FilterByGroup));

        /// <summary>Tooltip filtra grupy: wybór grupy ogranicza widocznych głosicieli</summary>
        public static string FilterByGroupTooltip => Get(nameof(FilterByGroupTooltip));

        /// <summary>Etykieta przełącznika filtra usuniętych (sekcja Filtry)</summary>
        public static string FilterShowDeleted => Get(nameof(FilterShowDeleted));

        /// <summary>Tooltip przełącznika filtra usuniętych</summary>
        public static string FilterShowDeletedTooltip => Get(nameof(FilterShowDeletedTooltip));

        /// <summary>Tekst szczegółowy tooltipa.</summary>
        public static string FilterShowInactiveTooltip => Get(nameof(FilterShowInactiveTooltip));

        /// <summary>Tekst szczegółowy tooltipa przełącznika widoczności pionierów.</summary>
        public static string FilterShowPioneersTooltip => Get(nameof(FilterShowPioneersTooltip));

        /// <summary>Tekst szczegółowy tooltipa przełącznika widoczności głosicieli.</summary>
        public static string FilterShowPublishersTooltip => Get(nameof(FilterShowPublishersTooltip));

        /// <summary>Etykieta pola imienia</summary>
        public static string FirstNameLabel => Get(nameof(FirstNameLabel));

        /// <summary>Notka dotycząca pierwszego roku służbowego.</summary>
        public static string FirstServiceYearNote => Get(nameof(FirstServiceYearNote));

        /// <summary>Message in summary panel explaining that all issues must be fixed before import is available.</summary>
        public static string FixIssuesToImportFormat => Get(nameof(FixIssuesToImportFormat));

        /// <summary>Nazwa automatyzacji sekcji ustawień dla nadzorcy obwodu.</summary>
        public static string ForCircuitOverseerAutomationName => Get(nameof(ForCircuitOverseerAutomationName));

        /// <summary>Tekst szczegółowy tooltipa sekcji ustawień dla nadzorcy obwodu.</summary>
        public static string ForCircuitOverseerHint => Get(nameof(ForCircuitOverseerHint));

        /// <summary>Nagłówek sekcji ustawień dla nadzorcy obwodu.</summary>
        public static string ForCircuitOverseerLabel => Get(nameof(ForCircuitOverseerLabel));

        /// <summary>Option showing both formats in the drop-down</summary>
        public static string FormatBothOption => Get(nameof(FormatBothOption));

        /// <summary>Opcja formatu Excel</summary>
        public static string FormatExcelOption => Get(nameof(FormatExcelOption));

        /// <summary>Opcja nowego formatu Excela</summary>
        public static string FormatExcelXlsxOption => Get(nameof(FormatExcelXlsxOption));

        /// <summary>Napis informacyjny o aktualnym formacie danych</summary>
        public static string FormatHint => Get(nameof(FormatHint));

        /// <summary>Opcja formatu PDF</summary>
        public static string FormatPdfOption => Get(nameof(FormatPdfOption));

        /// <summary>Option for a searchable PDF format.</summary>
        public static string FormatPdfSearchableOption => Get(nameof(FormatPdfSearchableOption));

        /// <summary>Tekst linku pełnej analizy</summary>
        public static string FullAnalysisLink => Get(nameof(FullAnalysisLink));

        /// <summary>Tekst szczegółowy tooltipa linku pełnej analizy</summary>
        public static string FullAnalysisTooltip => Get(nameof(FullAnalysisTooltip));

        /// <summary>Tekst opisu opcji pełnej podmiany pliku</summary>
        public static string FullReplaceDesc => Get(nameof(FullReplaceDesc));

        /// <summary>Etykieta opcji pełnej podmiany pliku</summary>
        public static string FullReplaceLabel => Get(nameof(FullReplaceLabel));

        /// <summary>Tekst ostrzeżenia o utracie danych</summary>
        public static string FullReplaceWarning => Get(nameof(FullReplaceWarning));

        /// <summary>Etykieta płci - kobieta</summary>
        public static string GenderFemale => Get(nameof(GenderFemale));

        /// <summary>Nagłówek kolumny Płeć</summary>
        public static string GenderLabel => Get(nameof(GenderLabel));

        /// <summary>Etykieta płci - mężczyzna</summary>
        public static string GenderMale => Get(nameof(GenderMale));

        /// <summary>Placeholder w polu sekcji opisowej Ogół.</summary>
        public static string GeneralSectionPlaceholder => Get(nameof(GeneralSectionPlaceholder));

        /// <summary>Nagłówek zakładki grupy dla sekcji Ogół</summary>
        public static string GeneralTabHeader => Get(nameof(GeneralTabHeader));

        /// <summary>Notka na podsumowaniu eksportu, gdy pliki powstały na podstawie bazy danych aplikacji</summary>
        public static string GeneratedFromDbNote => Get(nameof(GeneratedFromDbNote));

        /// <summary>Tekst przycisku generowania raportu PDF.</summary>
        public static string GeneratePdfReport => Get(nameof(GeneratePdfReport));

        /// <summary>Tekst elementu menu generowania S-88.</summary>
        public static string GenerateS88 => Get(nameof(GenerateS88));

        /// <summary>Etykieta pomocnika grupy</summary>
        public static string GroupAssistantColon => Get(nameof(GroupAssistantColon));

        /// <summary>Format informacji o utworzeniu grupy z imieniem i nazwiskiem nadzorcy</summary>
        public static string GroupCreatedFormat => Get(nameof(GroupCreatedFormat));

        /// <summary>Tekst dialogu potwierdzenia usunięcia grupy, gdy zawiera głosicieli</summary>
        public static string GroupDeleteConfirmMessageFormat => Get(nameof(GroupDeleteConfirmMessageFormat));

        /// <summary>Tytuł dialogu potwierdzenia usunięcia grupy</summary>
        public static string GroupDeleteConfirmTitleFormat => Get(nameof(GroupDeleteConfirmTitleFormat));

        /// <summary>Stan grupy po jej usunięciu</summary>
        public static string GroupDeletedStatus => Get(nameof(GroupDeletedStatus));

        /// <summary>Członek grupy w liczbie mnogiej</summary>
        public static string GroupDeleteMemberPluralFormat => Get(nameof(GroupDeleteMemberPluralFormat));

        /// <summary>Członek grupy (używane w komunikacie, gdy w grupie jest tylko jeden głosiciel)</summary>
        public static string GroupDeleteMemberSingular => Get(nameof(GroupDeleteMemberSingular));

        /// <summary>Napis stanowiący podgląd formatu nazwy plików grupy</summary>
        public static string GroupFilesFormatPreviewHint => Get(nameof(GroupFilesFormatPreviewHint));

        /// <summary>Tooltip z podglądem nazw plików grupy</summary>
        public static string GroupFilesPreviewHint => Get(nameof(GroupFilesPreviewHint));

        /// <summary>Tytuł okna zestawienia grup</summary>
        public static string GroupListDialogTitle => Get(nameof(GroupListDialogTitle));

        /// <summary>Nazwa pliku dla zbiorczego zestawienia grup.</summary>
        public static string GroupListFileName => Get(nameof(GroupListFileName));

        /// <summary>Podpowiedź o braku nagłówka zestawienia grup</summary>
        public static string GroupListHeaderMissingHint => Get(nameof(GroupListHeaderMissingHint));

        /// <summary>Komunikat na podglądzie nazwy zestawienia grup.</summary>
        public static string GroupListHeaderPreviewFormat => Get(nameof(GroupListHeaderPreviewFormat));

        /// <summary>Etykieta przełącznika uwzględnienia w zestawieniach grup głosicieli opiekowanych, ale nieaktywnych.</summary>
        public static string GroupListIncludeCaredForInactiveLabel => Get(nameof(GroupListIncludeCaredForInactiveLabel));

        /// <summary>Etykieta akcji generowania PDF zestawienia grup.</summary>
        public static string GroupListPdfAction => Get(nameof(GroupListPdfAction));

        /// <summary>Tooltip generowania zestawienia grup.</summary>
        public static string GroupListPdfTooltip => Get(nameof(GroupListPdfTooltip));

        /// <summary>Format komunikatu po udanym zapisie zestawienia grup.</summary>
        public static string GroupListSavedFormat => Get(nameof(GroupListSavedFormat));

        /// <summary>Nagłówek dialogu zapisu pliku.</summary>
        public static string GroupListSaveDialogTitle => Get(nameof(GroupListSaveDialogTitle));

        /// <summary>Tekst przycisku zapisu zestawienia grup do PDF.</summary>
        public static string GroupListSavePdfAction => Get(nameof(GroupListSavePdfAction));

        /// <summary>Wprowadzenie do menu zarządzania grupami</summary>
        public static string GroupManagementDescription => Get(nameof(GroupManagementDescription));

        /// <summary>Instrukcja podpowiedzi do zarządzania grupami</summary>
        public static string GroupManagementHint => Get(nameof(GroupManagementHint));

        /// <summary>Tooltip legendy koloru znacznika grup</summary>
        public static string GroupManagementLegendTooltip => Get(nameof(GroupManagementLegendTooltip));

        /// <summary>Tooltip paginacji grup</summary>
        public static string GroupManagementPagingTooltip => Get(nameof(GroupManagementPagingTooltip));

        /// <summary>Format statusu zarządzania grupami</summary>
        public static string GroupManagementStatusFormat => Get(nameof(GroupManagementStatusFormat));

        /// <summary>Tytuł zarządzania grupami</summary>
        public static string GroupManagementTitle => Get(nameof(GroupManagementTitle));

        /// <summary>Etykieta nadzorcy grupy</summary>
        public static string GroupOverseerColon => Get(nameof(GroupOverseerColon));

        /// <summary>Format nazwy zestawienia grupy (PDF)</summary>
        public static string GroupPdfFileNameFormat => Get(nameof(GroupPdfFileNameFormat));

        /// <summary>Format czytelnego opisu pozycji w grupie.</summary>
        public static string GroupPositionFormat => Get(nameof(GroupPositionFormat));

        /// <summary>
        /// Label for the groups entry. It sits next to the group import status texts and is read by
        /// the key GroupsEntryLabel.
        /// </summary>
        public static string GroupsEntryLabel => Get(nameof(GroupsEntryLabel));

        /// <summary>Sufiks dodawany do statusu importu, gdy pewna liczba grup została pominięta jako duplikaty. Podaje ilość tych grup jako {0}</summary>
        public static string GroupsImportedSkippedSuffixFormat => Get(nameof(GroupsImportedSkippedSuffixFormat));

        /// <summary>Komunikat statusu po zaimportowaniu grup. {0} to liczba importowanych grup</summary>
        public static string GroupsImportedStatusFormat => Get(nameof(GroupsImportedStatusFormat));

        /// <summary>Słowo ‘grupy’ dla kilku grup</summary>
        public static string GroupWordFew => Get(nameof(GroupWordFew));

        /// <summary>Słowo ‘grup’ dla 5+ grup</summary>
        public static string GroupWordMany => Get(nameof(GroupWordMany));

        /// <summary>Słowo ‘grupa’ dla 1 grupy</summary>
        public static string GroupWordOne => Get(nameof(GroupWordOne));

        /// <summary>Etykieta przycisku trwale usuwania osób usuniętych miękko</summary>
        public static string HardDeleteButtonLabel => Get(nameof(HardDeleteButtonLabel));

        /// <summary>Treść pytania o trwałe usunięcie głosicieli z listy oznaczonych do usunięcia</summary>
        public static string HardDeleteConfirmFormat => Get(nameof(HardDeleteConfirmFormat));

        /// <summary>Tytuł pytania o trwałe usunięcie rekordów</summary>
        public static string HardDeleteConfirmTitle => Get(nameof(HardDeleteConfirmTitle));

        /// <summary>Treść pytania o trwałe usunięcie głosicieli z listy oznaczonych do usunięcia dla wybranego roku służbowego</summary>
        public static string HardDeleteConfirmYearFormat => Get(nameof(HardDeleteConfirmYearFormat));

        /// <summary>Informacja o trwale usuniętych głosicielach</summary>
        public static string HardDeletedFormat => Get(nameof(HardDeletedFormat));

        /// <summary>Informacja o trwale usuniętych głosicielach dla wybranego roku służbowego</summary>
        public static string HardDeletedYearFormat => Get(nameof(HardDeletedYearFormat));

        /// <summary>Komunikat o błędzie trwałego usuwania</summary>
        public static string HardDeleteErrorFormat => Get(nameof(HardDeleteErrorFormat));

        /// <summary>Tekst czytany dla czytnika ekranu przycisku trwale usuwającego osobę</summary>
        public static string HardDeletePublisher => Get(nameof(HardDeletePublisher));

        /// <summary>Nadzieja głosiciela wg formularza S-21.</summary>
        public static string Hope => Get(nameof(Hope));

        /// <summary>Etykieta nadziei: pomazańcy</summary>
        public static string HopeAnointed => Get(nameof(HopeAnointed));

        /// <summary>Etykieta nadziei: drugie owce</summary>
        public static string HopeOtherSheep => Get(nameof(HopeOtherSheep));

        /// <summary>Tekst szczegółowy tooltipa do liczby godzin w formularzu S-21 głosiciela.</summary>
        public static string HoursEditableTooltip => Get(nameof(HoursEditableTooltip));

        /// <summary>Nazwa akcji pomijania.</summary>
        public static string IgnoreAction => Get(nameof(IgnoreAction));

        /// <summary>Etykieta choroby</summary>
        public static string Illness => Get(nameof(Illness));

        /// <summary>Tooltip liczby dni choroby</summary>
        public static string IllnessDaysTooltip => Get(nameof(IllnessDaysTooltip));

        /// <summary>Nagłówek do opisu w oknie importu danych</summary>
        public static string ImportCompleteIntro => Get(nameof(ImportCompleteIntro));

        /// <summary>Tekst komunikatu o błędzie podczas importu danych kontaktowych</summary>
        public static string ImportContactsErrorMessageFormat => Get(nameof(ImportContactsErrorMessageFormat));

        /// <summary>Tekst elementu menu importu danych kontaktowych głosicieli</summary>
        public static string ImportContactsMenuItem => Get(nameof(ImportContactsMenuItem));

        /// <summary>Instrukcja wyboru folderów importu</summary>
        public static string ImportDirectoriesHint => Get(nameof(ImportDirectoriesHint));

        /// <summary>Instrukcja do wyboru folderów importu (część 1)</summary>
        public static string ImportDirHintPart1 => Get(nameof(ImportDirHintPart1));

        /// <summary>Instrukcja do wyboru folderów importu (część 2)</summary>
        public static string ImportDirHintPart2 => Get(nameof(ImportDirHintPart2));

        /// <summary>Instrukcja do wyboru folderów importu (część 3)</summary>
        public static string ImportDirHintPart3 => Get(nameof(ImportDirHintPart3));

        /// <summary>Etykieta liczby zaimportowanych osób.</summary>
        public static string ImportedPublishersLabel => Get(nameof(ImportedPublishersLabel));

        /// <summary>Komunikat statusu po zaimportowaniu głosicieli.</summary>
        public static string ImportedPublishersStatusFormat => Get(nameof(ImportedPublishersStatusFormat));

        /// <summary>Tekst komunikatu o błędzie importu</summary>
        public static string ImportErrorMessageFormat => Get(nameof(ImportErrorMessageFormat));

        /// <summary>Tytuł komunikatu o błędzie importu</summary>
        public static string ImportErrorTitle => Get(nameof(ImportErrorTitle));

        /// <summary>Nazwa akcji importu istniejącej kartoteki</summary>
        public static string ImportExistingKartotekaAction => Get(nameof(ImportExistingKartotekaAction));

        /// <summary>Opis opcji importu istniejącej kartoteki</summary>
        public static string ImportExistingKartotekaDesc => Get(nameof(ImportExistingKartotekaDesc));

        /// <summary>Etykieta pola folderu importu</summary>
        public static string ImportFolderFieldLabel => Get(nameof(ImportFolderFieldLabel));

        /// <summary>Wprowadzenie instrukcji wyboru folderów do importu</summary>
        public static string ImportFolderIntro => Get(nameof(ImportFolderIntro));

        /// <summary>Pogrubiona część wprowadzenia wyboru folderu importu</summary>
        public static string ImportFolderIntroBold => Get(nameof(ImportFolderIntroBold));

        /// <summary>Treść pytania o podmianę grup z bazy na grupy zaimportowane</summary>
        public static string ImportGroupsConfirmMessageFormat => Get(nameof(ImportGroupsConfirmMessageFormat));

        /// <summary>Tytuł pytania o podmianę grup z bazy na grupy zaimportowane</summary>
        public static string ImportGroupsConfirmTitleFormat => Get(nameof(ImportGroupsConfirmTitleFormat));

        /// <summary>Format tekstu przycisku importu grup z podanego roku</summary>
        public static string ImportGroupsFromYearButtonFormat => Get(nameof(ImportGroupsFromYearButtonFormat));

        /// <summary>Tooltip przycisku importu grup z podanego roku</summary>
        public static string ImportGroupsFromYearTooltip => Get(nameof(ImportGroupsFromYearTooltip));

        /// <summary>Tekst elementu menu importu kartoteki</summary>
        public static string ImportKartotekaMenuItem => Get(nameof(ImportKartotekaMenuItem));

        /// <summary>Nazwa akcji dla ekranu importu danych</summary>
        public static string ImportMenuAction => Get(nameof(ImportMenuAction));

        /// <summary>Nagłówek w menu importu danych</summary>
        public static string ImportMenuLabel => Get(nameof(ImportMenuLabel));

        /// <summary>Hint dla ekranu importu danych</summary>
        public static string ImportMenuTooltip => Get(nameof(ImportMenuTooltip));

        /// <summary>Nazwa akcji importu kolejnych arkuszy</summary>
        public static string ImportNextSheetsAction => Get(nameof(ImportNextSheetsAction));

        /// <summary>Tekst elementu menu importu głosicieli z formularzy S-21</summary>
        public static string ImportPublisherS21MenuItem => Get(nameof(ImportPublisherS21MenuItem));

        /// <summary>Tekst szczegółowy tooltipa</summary>
        public static string ImportPublisherS21Tooltip => Get(nameof(ImportPublisherS21Tooltip));

        /// <summary>Tekst komunikatu o błędzie podczas importu sprawozdań ze służby</summary>
        public static string ImportReportsErrorMessageFormat => Get(nameof(ImportReportsErrorMessageFormat));

        /// <summary>Nagłówek w oknie podsumowania importu danych</summary>
        public static string ImportResultNote1 => Get(nameof(ImportResultNote1));

        /// <summary>Druga część nagłówka podsumowania importu danych</summary>
        public static string ImportResultNote2 => Get(nameof(ImportResultNote2));

        /// <summary>Etykieta roku służbowego importu.</summary>
        public static string ImportServiceYearLabel => Get(nameof(ImportServiceYearLabel));

        /// <summary>Tytuł okna podsumowania importu danych</summary>
        public static string ImportWizardResultTitle => Get(nameof(ImportWizardResultTitle));

        /// <summary>Tytuł kroku wyboru katalogów w oknie importu danych</summary>
        public static string ImportWizardStepDirectoriesTitle => Get(nameof(ImportWizardStepDirectoriesTitle));

        /// <summary>Tytuł kroku wyboru folderu w oknie importu danych</summary>
        public static string ImportWizardStepFolderTitle => Get(nameof(ImportWizardStepFolderTitle));

        /// <summary>Tytuł kroku postępu w oknie importu danych</summary>
        public static string ImportWizardStepProgressTitle => Get(nameof(ImportWizardStepProgressTitle));

        /// <summary>Tytuł kroku podsumowania w oknie importu danych</summary>
        public static string ImportWizardStepSummaryTitle => Get(nameof(ImportWizardStepSummaryTitle));

        /// <summary>Tytuł kroku wyboru roku w oknie importu danych</summary>
        public static string ImportWizardStepYearTitle => Get(nameof(ImportWizardStepYearTitle));

        /// <summary>Podpowiedź o możliwości korekty roku importu</summary>
        public static string ImportYearCorrectionHint => Get(nameof(ImportYearCorrectionHint));

        /// <summary>Etykieta osoby nieaktywnej.</summary>
        public static string Inactive => Get(nameof(Inactive));

        /// <summary>Etykieta opcji przypisania osoby nieaktywnej do opiekującej się nią grupy.</summary>
        public static string InactiveAssignmentOption => Get(nameof(InactiveAssignmentOption));

        /// <summary>Komunikat dialogu oferującego przywrócenie osób nieaktywnych do grup i do bazy danych. {0} to liczba osób do przywrócenia.</summary>
        public static string InactiveCandidateMessageFormat => Get(nameof(InactiveCandidateMessageFormat));

        /// <summary>Etykieta pozycji kart osób nieaktywnych</summary>
        public static string InactiveCardsEntryLabel => Get(nameof(InactiveCardsEntryLabel));

        /// <summary>Podpowiedź strefy upuszczania opieki nad osobami nieaktywnymi.</summary>
        public static string InactiveCareDropHint => Get(nameof(InactiveCareDropHint));

        /// <summary>Format nagłówka sekcji opieki nad osobami nieaktywnymi.</summary>
        public static string InactiveCareHeaderFormat => Get(nameof(InactiveCareHeaderFormat));

        /// <summary>Nazwa kolumny „ostatni rok służbowy” w tabeli osób nieaktywnych.</summary>
        public static string InactiveColumnLastServiceYear => Get(nameof(InactiveColumnLastServiceYear));

        /// <summary>Opis w oknie osób nieaktywnych.</summary>
        public static string InactiveDescription => Get(nameof(InactiveDescription));

        /// <summary>Tekst pustej listy osób nieaktywnych</summary>
        public static string InactiveEmpty => Get(nameof(InactiveEmpty));

        /// <summary>Podpowiedź dotycząca nieaktywnych pionierów.</summary>
        public static string InactivePioneersHint => Get(nameof(InactivePioneersHint));

        /// <summary>Format statusu dotyczącego osób nieaktywnych.</summary>
        public static string InactiveStatusFormat => Get(nameof(InactiveStatusFormat));

        /// <summary>Sufiks dodawany do etykiety dla głosicieli nieaktywnych.</summary>
        public static string InactiveSuffix => Get(nameof(InactiveSuffix));

        /// <summary>Format etykiety checkboxa dołączania plików z dokumentami.</summary>
        public static string IncludeDocumentFilesCheckboxFormat => Get(nameof(IncludeDocumentFilesCheckboxFormat));

        /// <summary>Podpowiedź przy odznaczonym dołączaniu plików z dokumentami.</summary>
        public static string IncludeDocumentFilesUncheckedHint => Get(nameof(IncludeDocumentFilesUncheckedHint));

        /// <summary>Nazwa automatyzacji checkboxa pliku osób nieaktywnych</summary>
        public static string IncludeInactiveFileAutomationName => Get(nameof(IncludeInactiveFileAutomationName));

        /// <summary>Etykieta checkboxa pliku osób nieaktywnych.</summary>
        public static string IncludeInactiveFileLabel => Get(nameof(IncludeInactiveFileLabel));

        /// <summary>Nazwa automatyzacji checkboxa «Nieaktywni pionierzy».</summary>
        public static string IncludeInactivePioneersAutomationName => Get(nameof(IncludeInactivePioneersAutomationName));

        /// <summary>Etykieta checkboxa «Nieaktywni pionierzy».</summary>
        public static string IncludeInactivePioneersLabel => Get(nameof(IncludeInactivePioneersLabel));

        /// <summary>Etykieta checkboxa uwzględnienia nieaktywnych głosicieli w folderze.</summary>
        public static string IncludeInactivePublishersFolderLabel => Get(nameof(IncludeInactivePublishersFolderLabel));

        /// <summary>Etykieta checkboxa «Nieaktywni głosiciele».</summary>
        public static string IncludeInactivePublishersLabel => Get(nameof(IncludeInactivePublishersLabel));

        /// <summary>Etykieta pola wyboru uwzględniania pionierów spoza przedziału.</summary>
        public static string IncludeOutOfRangePioneers => Get(nameof(IncludeOutOfRangePioneers));

        /// <summary>Tekst szczegółowy tooltipa uwzględniania pionierów spoza przedziału.</summary>
        public static string IncludeOutOfRangePioneersTooltip => Get(nameof(IncludeOutOfRangePioneersTooltip));

        /// <summary>Nazwa automatyzacji checkboxa pliku pionierów</summary>
        public static string IncludePioneersFileAutomationName => Get(nameof(IncludePioneersFileAutomationName));

        /// <summary>Etykieta checkboxa pliku pionierów.</summary>
        public static string IncludePioneersFileLabel => Get(nameof(IncludePioneersFileLabel));

        /// <summary>Nazwa automatyzacji checkboxa pliku osób bez grupy.</summary>
        public static string IncludeUngroupedFileAutomationName => Get(nameof(IncludeUngroupedFileAutomationName));

        /// <summary>Etykieta checkboxa pliku osób bez grupy.</summary>
        public static string IncludeUngroupedFileLabel => Get(nameof(IncludeUngroupedFileLabel));

        private static readonly System.Resources.ResourceManager Resources =
            new("CongregationDirectoryManager.Core.Localization.Strings", typeof(Strings).Assembly);

        /// <summary>Zwraca tekst zasobu o podanym kluczu albo sam klucz, gdy takiego zasobu nie ma.</summary>
        private static string Get(string key) => Resources.GetString(key) ?? key;
    }
}

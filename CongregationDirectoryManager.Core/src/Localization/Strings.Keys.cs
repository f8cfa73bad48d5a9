using System.Globalization;

namespace CongregationDirectoryManager.Core.Localization
{
    public static partial class Strings
    {
        /// <summary>Etykieta sekcji aktywnych głosicieli w podsumowaniu.</summary>
        public static string ActivePublishersLabel => Get(nameof(ActivePublishersLabel));

        /// <summary>Nazwa automatyzacji pola aktywnego roku służbowego.</summary>
        public static string ActiveServiceYearAutomationName => Get(nameof(ActiveServiceYearAutomationName));

        /// <summary>Etykieta pola aktywnego roku służbowego.</summary>
        public static string ActiveServiceYearLabel => Get(nameof(ActiveServiceYearLabel));

        /// <summary>Etykieta przycisku dodawania.</summary>
        public static string AddAction => Get(nameof(AddAction));

        /// <summary>Etykieta przycisku dodawania pioniera pomocniczego.</summary>
        public static string AddAuxiliaryPioneer => Get(nameof(AddAuxiliaryPioneer));

        /// <summary>Podpowiedź przycisku dodawania pioniera pomocniczego.</summary>
        public static string AddAuxiliaryPioneerTooltip => Get(nameof(AddAuxiliaryPioneerTooltip));

        /// <summary>Tytuł okna dodawania pionierów pomocniczych.</summary>
        public static string AddAuxiliaryPioneersDialogTitle => Get(nameof(AddAuxiliaryPioneersDialogTitle));

        /// <summary>Etykieta przycisku dodawania adresu e-mail.</summary>
        public static string AddEmail => Get(nameof(AddEmail));

        /// <summary>Etykieta przycisku dodawania plików.</summary>
        public static string AddFilesAction => Get(nameof(AddFilesAction));

        /// <summary>Etykieta przycisku dodawania numeru telefonu.</summary>
        public static string AddPhoneNumber => Get(nameof(AddPhoneNumber));

        /// <summary>Tytuł okna i nazwa przycisku dodawania głosiciela.</summary>
        public static string AddPublisher => Get(nameof(AddPublisher));

        /// <summary>Etykieta przycisku dodawania głosiciela na liście.</summary>
        public static string AddPublisherButtonLabel => Get(nameof(AddPublisherButtonLabel));

        /// <summary>Podpowiedź przycisku dodawania głosiciela.</summary>
        public static string AddPublisherTooltip => Get(nameof(AddPublisherTooltip));

        /// <summary>Etykieta przycisku przypisania do grupy.</summary>
        public static string AddToGroup => Get(nameof(AddToGroup));

        /// <summary>Format pytania o dodanie do osób usuniętych ze zboru (rok, imię i nazwisko).</summary>
        public static string AddToOutsidersPromptMessage => Get(nameof(AddToOutsidersPromptMessage));

        /// <summary>Tytuł pytania o dodanie do osób usuniętych ze zboru.</summary>
        public static string AddToOutsidersPromptTitle => Get(nameof(AddToOutsidersPromptTitle));

        /// <summary>Podpowiedź przycisku dodania do wyświetlanej grupy.</summary>
        public static string AddToShownGroupTooltip => Get(nameof(AddToShownGroupTooltip));

        /// <summary>Format przycisku dodawania z liczbą zaznaczonych.</summary>
        public static string AddWithCountFormat => Get(nameof(AddWithCountFormat));

        /// <summary>Format statusu po dodaniu do osób usuniętych (imię i nazwisko, rok).</summary>
        public static string AddedToOutsidersStatusFormat => Get(nameof(AddedToOutsidersStatusFormat));

        /// <summary>Etykieta pola adresu.</summary>
        public static string AddressLabel => Get(nameof(AddressLabel));

        /// <summary>Tekst zastępczy pola adresu.</summary>
        public static string AddressPlaceholder => Get(nameof(AddressPlaceholder));

        /// <summary>Krótki tekst zastępczy pola adresu.</summary>
        public static string AddressPlaceholderShort => Get(nameof(AddressPlaceholderShort));

        /// <summary>Opis szyfrowania kopii AES-GCM.</summary>
        public static string AesGcmEncryptedLabel => Get(nameof(AesGcmEncryptedLabel));

        /// <summary>Format podpowiedzi miesiąca po przeniesieniu (miesiąc).</summary>
        public static string AfterTransferTooltipFormat => Get(nameof(AfterTransferTooltipFormat));

        /// <summary>Podpowiedź miesiąca po przeniesieniu w całym roku.</summary>
        public static string AfterTransferWholeYearTooltip => Get(nameof(AfterTransferWholeYearTooltip));

        /// <summary>Nazwa filtra wszystkich plików.</summary>
        public static string AllFilesFilterName => Get(nameof(AllFilesFilterName));

        /// <summary>Wskazówka, że wszystkie dopasowane wiersze są ukryte.</summary>
        public static string AllRowsMatchedHiddenHint => Get(nameof(AllRowsMatchedHiddenHint));

        /// <summary>Podpowiedź przycisku zastosowania wartości.</summary>
        public static string ApplyValueTooltip => Get(nameof(ApplyValueTooltip));

        /// <summary>Nazwa nominacji starszego.</summary>
        public static string AppointmentElder => Get(nameof(AppointmentElder));

        /// <summary>Nazwa nominacji misjonarza.</summary>
        public static string AppointmentFieldMissionary => Get(nameof(AppointmentFieldMissionary));

        /// <summary>Skrót nominacji misjonarza.</summary>
        public static string AppointmentFieldMissionaryShort => Get(nameof(AppointmentFieldMissionaryShort));

        /// <summary>Nazwa nominacji sługi pomocniczego.</summary>
        public static string AppointmentMinisterialServant => Get(nameof(AppointmentMinisterialServant));

        /// <summary>Brak nominacji.</summary>
        public static string AppointmentNone => Get(nameof(AppointmentNone));

        /// <summary>Nazwa nominacji pioniera stałego.</summary>
        public static string AppointmentRegularPioneer => Get(nameof(AppointmentRegularPioneer));

        /// <summary>Nazwa nominacji pioniera specjalnego.</summary>
        public static string AppointmentSpecialPioneer => Get(nameof(AppointmentSpecialPioneer));

        /// <summary>Podpowiedź przycisku przypisania do wyświetlanej grupy.</summary>
        public static string AssignToShownGroupTooltip => Get(nameof(AssignToShownGroupTooltip));

        /// <summary>Nagłówek sekcji przydziału w oknie dodawania głosiciela.</summary>
        public static string AssignmentSectionLabel => Get(nameof(AssignmentSectionLabel));

        /// <summary>Podpis roli pomocnika nadzorcy grupy.</summary>
        public static string AssistantCaption => Get(nameof(AssistantCaption));

        /// <summary>Podsumowanie wyłączonej automatycznej kopii.</summary>
        public static string AutoBackupDisabledSummary => Get(nameof(AutoBackupDisabledSummary));

        /// <summary>Komunikat postępu kopii przy zamykaniu.</summary>
        public static string AutoBackupExitProgressMessage => Get(nameof(AutoBackupExitProgressMessage));

        /// <summary>Tytuł okna postępu kopii przy zamykaniu.</summary>
        public static string AutoBackupExitProgressTitle => Get(nameof(AutoBackupExitProgressTitle));

        /// <summary>Format ostrzeżenia o zapisie kopii w folderze zastępczym (folder).</summary>
        public static string AutoBackupFallbackWarningFormat => Get(nameof(AutoBackupFallbackWarningFormat));

        /// <summary>Wskazówka dla własnego folderu kopii.</summary>
        public static string AutoBackupFolderCustomHint => Get(nameof(AutoBackupFolderCustomHint));

        /// <summary>Wskazówka dla domyślnego folderu kopii.</summary>
        public static string AutoBackupFolderDefaultHint => Get(nameof(AutoBackupFolderDefaultHint));

        /// <summary>Częstotliwość kopii: codziennie.</summary>
        public static string AutoBackupFrequencyDaily => Get(nameof(AutoBackupFrequencyDaily));

        /// <summary>Częstotliwość kopii: za każdym razem.</summary>
        public static string AutoBackupFrequencyEveryTime => Get(nameof(AutoBackupFrequencyEveryTime));

        /// <summary>Częstotliwość kopii: co tydzień.</summary>
        public static string AutoBackupFrequencyWeekly => Get(nameof(AutoBackupFrequencyWeekly));

        /// <summary>Moment kopii: przy zamykaniu.</summary>
        public static string AutoBackupMomentExit => Get(nameof(AutoBackupMomentExit));

        /// <summary>Moment kopii: przy uruchomieniu.</summary>
        public static string AutoBackupMomentStartup => Get(nameof(AutoBackupMomentStartup));

        /// <summary>Stan hasła kopii: niezapisane.</summary>
        public static string AutoBackupPasswordNotSavedStatus => Get(nameof(AutoBackupPasswordNotSavedStatus));

        /// <summary>Stan hasła kopii: zapisane.</summary>
        public static string AutoBackupPasswordSavedStatus => Get(nameof(AutoBackupPasswordSavedStatus));

        /// <summary>Ostrzeżenie o niedostępnym haśle kopii.</summary>
        public static string AutoBackupPasswordUnavailableWarning => Get(nameof(AutoBackupPasswordUnavailableWarning));

        /// <summary>Stan hasła kopii: nieczytelne.</summary>
        public static string AutoBackupPasswordUnreadableStatus => Get(nameof(AutoBackupPasswordUnreadableStatus));

        /// <summary>Format limitu liczby kopii (liczba).</summary>
        public static string AutoBackupSummaryLimitFormat => Get(nameof(AutoBackupSummaryLimitFormat));

        /// <summary>Podpowiedź automatycznych uwag miesiąca.</summary>
        public static string AutoNotesTooltip => Get(nameof(AutoNotesTooltip));

        /// <summary>Format zachęty w oknie wyboru pionierów pomocniczych (okres).</summary>
        public static string AuxiliaryPioneerPickerPromptFormat => Get(nameof(AuxiliaryPioneerPickerPromptFormat));

        /// <summary>Nagłówek listy pionierów pomocniczych.</summary>
        public static string AuxiliaryPioneers => Get(nameof(AuxiliaryPioneers));

        /// <summary>Etykieta sekcji pionierów pomocniczych (skrót).</summary>
        public static string AuxiliaryPioneersAbbrevLabel => Get(nameof(AuxiliaryPioneersAbbrevLabel));

        /// <summary>Nagłówek wykresu pionierów pomocniczych w miesiącach.</summary>
        public static string AuxiliaryPioneersByMonth => Get(nameof(AuxiliaryPioneersByMonth));

        /// <summary>Tytuł kroku po utworzeniu kopii.</summary>
        public static string BackupCreatedTitle => Get(nameof(BackupCreatedTitle));

        /// <summary>Nazwa filtra plików kopii zapasowej.</summary>
        public static string BackupFileFilterName => Get(nameof(BackupFileFilterName));

        /// <summary>Tytuł etapu przywracania kopii.</summary>
        public static string BackupPhaseRestoreTitle => Get(nameof(BackupPhaseRestoreTitle));

        /// <summary>Tytuł kroku opcji kopii.</summary>
        public static string BackupStepOptionsTitle => Get(nameof(BackupStepOptionsTitle));

        /// <summary>Format podpowiedzi miesiąca przed rozpoczęciem służby (miesiąc).</summary>
        public static string BeforeServiceStartTooltipFormat => Get(nameof(BeforeServiceStartTooltipFormat));

        /// <summary>Etykieta liczby studiów biblijnych.</summary>
        public static string BibleStudiesLabel => Get(nameof(BibleStudiesLabel));

        /// <summary>Etykieta przycisku anulowania.</summary>
        public static string Cancel => Get(nameof(Cancel));

        /// <summary>Etykieta przycisku zmiany miesiąca usunięcia.</summary>
        public static string ChangeRemovalMonth => Get(nameof(ChangeRemovalMonth));

        /// <summary>Podpowiedź przycisku zmiany miesiąca usunięcia.</summary>
        public static string ChangeRemovalMonthTooltip => Get(nameof(ChangeRemovalMonthTooltip));

        /// <summary>Format liczby zmienionych pól.</summary>
        public static string ChangedFieldsCountFormat => Get(nameof(ChangedFieldsCountFormat));

        /// <summary>Etykieta przycisku czyszczenia.</summary>
        public static string Clear => Get(nameof(Clear));

        /// <summary>Etykieta przycisku zamykania.</summary>
        public static string Close => Get(nameof(Close));

        /// <summary>Format wyniku eksportu na wizytę nadzorcy (pliki, karty, folder).</summary>
        public static string CoVisitResultTextFormat => Get(nameof(CoVisitResultTextFormat));

        /// <summary>Tytuł kroku opcji eksportu na wizytę nadzorcy.</summary>
        public static string CoVisitStepOptionsTitle => Get(nameof(CoVisitStepOptionsTitle));

        /// <summary>Etykieta przycisku zwijania wszystkiego.</summary>
        public static string CollapseAllAction => Get(nameof(CollapseAllAction));

        /// <summary>Nagłówek kolumny akcji.</summary>
        public static string ColumnActions => Get(nameof(ColumnActions));

        /// <summary>Nagłówek kolumny pioniera pomocniczego (skrót).</summary>
        public static string ColumnAuxiliaryPioneerAbbrev => Get(nameof(ColumnAuxiliaryPioneerAbbrev));

        /// <summary>Nagłówek kolumny studiów biblijnych.</summary>
        public static string ColumnCourses => Get(nameof(ColumnCourses));

        /// <summary>Nagłówek kolumny imienia i nazwiska.</summary>
        public static string ColumnFullName => Get(nameof(ColumnFullName));

        /// <summary>Nagłówek kolumny grupy.</summary>
        public static string ColumnGroup => Get(nameof(ColumnGroup));

        /// <summary>Nagłówek kolumny godzin.</summary>
        public static string ColumnHours => Get(nameof(ColumnHours));

        /// <summary>Nagłówek kolumny przywilejów.</summary>
        public static string ColumnPrivileges => Get(nameof(ColumnPrivileges));

        /// <summary>Nagłówek kolumny uwag.</summary>
        public static string ColumnRemarks => Get(nameof(ColumnRemarks));

        /// <summary>Nagłówek kolumny udziału w służbie.</summary>
        public static string ColumnService => Get(nameof(ColumnService));

        /// <summary>Nagłówek kolumny stanu.</summary>
        public static string ColumnStatus => Get(nameof(ColumnStatus));

        /// <summary>Tytuł raportu analizy zboru.</summary>
        public static string CongregationAnalysis => Get(nameof(CongregationAnalysis));

        /// <summary>Format nagłówka nieczynnych pod opieką (liczba).</summary>
        public static string CongregationAnalysisCaredForInactiveHeaderFormat => Get(nameof(CongregationAnalysisCaredForInactiveHeaderFormat));

        /// <summary>Opis raportu analizy zboru.</summary>
        public static string CongregationAnalysisDescription => Get(nameof(CongregationAnalysisDescription));

        /// <summary>Podpowiedź przycisku generowania PDF analizy zboru.</summary>
        public static string CongregationAnalysisGeneratePdfTooltip => Get(nameof(CongregationAnalysisGeneratePdfTooltip));

        /// <summary>Format podpisu celu pioniera (godziny, cel, procent, pozostało).</summary>
        public static string CongregationAnalysisGoalCaptionFormat => Get(nameof(CongregationAnalysisGoalCaptionFormat));

        /// <summary>Format nagłówka nieregularnych (liczba).</summary>
        public static string CongregationAnalysisIrregularHeaderFormat => Get(nameof(CongregationAnalysisIrregularHeaderFormat));

        /// <summary>Format ostatniego roku służbowego (rok).</summary>
        public static string CongregationAnalysisLastServiceYearFormat => Get(nameof(CongregationAnalysisLastServiceYearFormat));

        /// <summary>Format błędu wczytywania analizy zboru (komunikat).</summary>
        public static string CongregationAnalysisLoadErrorFormat => Get(nameof(CongregationAnalysisLoadErrorFormat));

        /// <summary>Podpowiedź przełączania stron analizy zboru.</summary>
        public static string CongregationAnalysisPagingTooltip => Get(nameof(CongregationAnalysisPagingTooltip));

        /// <summary>Format nagłówka pionierów (liczba).</summary>
        public static string CongregationAnalysisPioneersHeaderFormat => Get(nameof(CongregationAnalysisPioneersHeaderFormat));

        /// <summary>Format nagłówka głosicieli (liczba).</summary>
        public static string CongregationAnalysisPublishersHeaderFormat => Get(nameof(CongregationAnalysisPublishersHeaderFormat));

        /// <summary>Format fragmentu o godzinach zaliczonych (godziny, procent).</summary>
        public static string CongregationAnalysisStatsAdditionalFormat => Get(nameof(CongregationAnalysisStatsAdditionalFormat));

        /// <summary>Format statystyk pioniera (średnia, godziny służby, procent).</summary>
        public static string CongregationAnalysisStatsFormat => Get(nameof(CongregationAnalysisStatsFormat));

        /// <summary>Format fragmentu o chorobie (razy, dni).</summary>
        public static string CongregationAnalysisStatsIllnessFormat => Get(nameof(CongregationAnalysisStatsIllnessFormat));

        /// <summary>Format fragmentu o urlopie (razy, dni).</summary>
        public static string CongregationAnalysisStatsVacationFormat => Get(nameof(CongregationAnalysisStatsVacationFormat));

        /// <summary>Format statusu analizy zboru (liczba grup).</summary>
        public static string CongregationAnalysisStatusFormat => Get(nameof(CongregationAnalysisStatusFormat));

        /// <summary>Nagłówek sekcji danych kontaktowych.</summary>
        public static string ContactData => Get(nameof(ContactData));

        /// <summary>Wskazówka o pełnej edycji danych kontaktowych.</summary>
        public static string ContactDataFullEditHint => Get(nameof(ContactDataFullEditHint));

        /// <summary>Nagłówek opcjonalnej sekcji danych kontaktowych.</summary>
        public static string ContactDataOptionalSectionLabel => Get(nameof(ContactDataOptionalSectionLabel));

        /// <summary>Nazwa filtra plików kontaktów.</summary>
        public static string ContactFilesFilterName => Get(nameof(ContactFilesFilterName));

        /// <summary>Wstęp kroku wyboru plików importu kontaktów.</summary>
        public static string ContactImportFileIntro => Get(nameof(ContactImportFileIntro));

        /// <summary>Nagłówek kolumny adresu w PDF kontaktów.</summary>
        public static string ContactPdfColumnAddress => Get(nameof(ContactPdfColumnAddress));

        /// <summary>Nagłówek kolumny osoby do kontaktu w nagłych wypadkach.</summary>
        public static string ContactPdfColumnEmergencyName => Get(nameof(ContactPdfColumnEmergencyName));

        /// <summary>Nagłówek kolumny telefonu awaryjnego.</summary>
        public static string ContactPdfColumnEmergencyPhone => Get(nameof(ContactPdfColumnEmergencyPhone));

        /// <summary>Nagłówek kolumny imienia i nazwiska w PDF kontaktów.</summary>
        public static string ContactPdfColumnName => Get(nameof(ContactPdfColumnName));

        /// <summary>Nagłówek kolumny telefonu.</summary>
        public static string ContactPdfColumnPhone => Get(nameof(ContactPdfColumnPhone));

        /// <summary>Dopisek kontynuacji sekcji na nowej stronie.</summary>
        public static string ContactPdfContinuedSuffix => Get(nameof(ContactPdfContinuedSuffix));

        /// <summary>Podpowiedź pola osoby do kontaktu awaryjnego.</summary>
        public static string ContactPdfEmergencyNameTooltip => Get(nameof(ContactPdfEmergencyNameTooltip));

        /// <summary>Podpowiedź pola telefonu awaryjnego.</summary>
        public static string ContactPdfEmergencyPhoneTooltip => Get(nameof(ContactPdfEmergencyPhoneTooltip));

        /// <summary>Notka o pustej sekcji PDF kontaktów.</summary>
        public static string ContactPdfEmptyNote => Get(nameof(ContactPdfEmptyNote));

        /// <summary>Wskazówka wypełniania PDF kontaktów.</summary>
        public static string ContactPdfFillHint => Get(nameof(ContactPdfFillHint));

        /// <summary>Format błędu obcego formularza PDF (plik).</summary>
        public static string ContactPdfForeignFormErrorFormat => Get(nameof(ContactPdfForeignFormErrorFormat));

        /// <summary>Nagłówek PDF kontaktów aktywnych.</summary>
        public static string ContactPdfHeadingActive => Get(nameof(ContactPdfHeadingActive));

        /// <summary>Nagłówek PDF kontaktów nieczynnych.</summary>
        public static string ContactPdfHeadingInactive => Get(nameof(ContactPdfHeadingInactive));

        /// <summary>Format numeru strony PDF kontaktów.</summary>
        public static string ContactPdfPageNumberFormat => Get(nameof(ContactPdfPageNumberFormat));

        /// <summary>Format błędu PDF bez pól do edycji (plik).</summary>
        public static string ContactPdfReadOnlyErrorFormat => Get(nameof(ContactPdfReadOnlyErrorFormat));

        /// <summary>Etykieta okresu kontaktu.</summary>
        public static string ContactPeriodLabel => Get(nameof(ContactPeriodLabel));

        /// <summary>Pierwsza część wstępu przeglądu kontaktów.</summary>
        public static string ContactReviewIntroPart1 => Get(nameof(ContactReviewIntroPart1));

        /// <summary>Trzecia część wstępu przeglądu kontaktów.</summary>
        public static string ContactReviewIntroPart3 => Get(nameof(ContactReviewIntroPart3));

        /// <summary>Format błędu nieobsługiwanego arkusza (plik).</summary>
        public static string ContactSheetUnsupportedFormatErrorFormat => Get(nameof(ContactSheetUnsupportedFormatErrorFormat));

        /// <summary>Wskazówka pola arkuszy kontaktów.</summary>
        public static string ContactSheetsFieldHint => Get(nameof(ContactSheetsFieldHint));

        /// <summary>Etykieta pola arkuszy kontaktów.</summary>
        public static string ContactSheetsFieldLabel => Get(nameof(ContactSheetsFieldLabel));

        /// <summary>Etykieta przycisku tworzenia.</summary>
        public static string CreateAction => Get(nameof(CreateAction));

        /// <summary>Etykieta liczby utworzonych aktywnych.</summary>
        public static string CreatedActiveLabel => Get(nameof(CreatedActiveLabel));

        /// <summary>Format postępu tworzenia plików (gotowe, wszystkie).</summary>
        public static string CreatedFilesProgressFormat => Get(nameof(CreatedFilesProgressFormat));

        /// <summary>Etykieta liczby utworzonych nieczynnych.</summary>
        public static string CreatedInactiveLabel => Get(nameof(CreatedInactiveLabel));

        /// <summary>Tytuł kroku tworzenia kopii.</summary>
        public static string CreatingBackupTitle => Get(nameof(CreatingBackupTitle));

        /// <summary>Tytuł kroku tworzenia dokumentów.</summary>
        public static string CreatingDocumentsTitle => Get(nameof(CreatingDocumentsTitle));

        /// <summary>Komunikat tworzenia roku służbowego.</summary>
        public static string CreatingYear => Get(nameof(CreatingYear));

        /// <summary>Nagłówek strefy niebezpiecznych operacji.</summary>
        public static string DangerZone => Get(nameof(DangerZone));

        /// <summary>Tytuł okna błędu bazy danych.</summary>
        public static string DatabaseErrorWindowTitle => Get(nameof(DatabaseErrorWindowTitle));

        /// <summary>Podpowiedź nieprawidłowej daty.</summary>
        public static string DateInvalidTooltip => Get(nameof(DateInvalidTooltip));

        /// <summary>Nazwa dnia: piątek.</summary>
        public static string DayFriday => Get(nameof(DayFriday));

        /// <summary>Nazwa dnia: poniedziałek.</summary>
        public static string DayMonday => Get(nameof(DayMonday));

        /// <summary>Nazwa dnia: sobota.</summary>
        public static string DaySaturday => Get(nameof(DaySaturday));

        /// <summary>Nazwa dnia: niedziela.</summary>
        public static string DaySunday => Get(nameof(DaySunday));

        /// <summary>Nazwa dnia: czwartek.</summary>
        public static string DayThursday => Get(nameof(DayThursday));

        /// <summary>Nazwa dnia: wtorek.</summary>
        public static string DayTuesday => Get(nameof(DayTuesday));

        /// <summary>Nazwa dnia: środa.</summary>
        public static string DayWednesday => Get(nameof(DayWednesday));

        /// <summary>Nazwa automatyzacji pola domyślnego miesiąca.</summary>
        public static string DefaultMonthAutomationName => Get(nameof(DefaultMonthAutomationName));

        /// <summary>Wskazówka domyślnego miesiąca w arkuszu.</summary>
        public static string DefaultMonthHint => Get(nameof(DefaultMonthHint));

        /// <summary>Etykieta domyślnego miesiąca w arkuszu.</summary>
        public static string DefaultMonthInSheetLabel => Get(nameof(DefaultMonthInSheetLabel));

        /// <summary>Format pytania o usunięcie grupy (numer).</summary>
        public static string DeleteGroupConfirmFormat => Get(nameof(DeleteGroupConfirmFormat));

        /// <summary>Tytuł pytania o usunięcie grupy.</summary>
        public static string DeleteGroupConfirmTitle => Get(nameof(DeleteGroupConfirmTitle));

        /// <summary>Podpowiedź przycisku usuwania wybranej grupy.</summary>
        public static string DeleteGroupTooltip => Get(nameof(DeleteGroupTooltip));

        /// <summary>Etykieta przycisku trwałego usunięcia.</summary>
        public static string DeletePermanentlyAction => Get(nameof(DeletePermanentlyAction));

        /// <summary>Nazwa automatyzacji przycisku usuwania głosiciela.</summary>
        public static string DeletePublisher => Get(nameof(DeletePublisher));

        /// <summary>Etykieta przycisku usuwania głosiciela.</summary>
        public static string DeletePublisherButtonLabel => Get(nameof(DeletePublisherButtonLabel));

        /// <summary>Format statusu po usunięciu głosiciela (imię i nazwisko).</summary>
        public static string DeletedStatusFormat => Get(nameof(DeletedStatusFormat));

        /// <summary>Oznaczenie usuniętego głosiciela na liście.</summary>
        public static string DeletedTagSuffix => Get(nameof(DeletedTagSuffix));

        /// <summary>Etykieta pliku docelowego.</summary>
        public static string DestinationFileLabel => Get(nameof(DestinationFileLabel));

        /// <summary>Etykieta folderu docelowego.</summary>
        public static string DestinationFolderLabel => Get(nameof(DestinationFolderLabel));

        /// <summary>Rodzaj katalogu: grupa.</summary>
        public static string DirectoryKindGroup => Get(nameof(DirectoryKindGroup));

        /// <summary>Nazwa automatyzacji wyboru rodzaju katalogu.</summary>
        public static string DirectoryTypeAutomationName => Get(nameof(DirectoryTypeAutomationName));

        /// <summary>Etykieta wyboru plików do dodania.</summary>
        public static string DocumentAddChooseFiles => Get(nameof(DocumentAddChooseFiles));

        /// <summary>Etykieta przycisku dodania dokumentu.</summary>
        public static string DocumentAddConfirm => Get(nameof(DocumentAddConfirm));

        /// <summary>Format przycisku dodania wielu dokumentów (liczba).</summary>
        public static string DocumentAddConfirmCountFormat => Get(nameof(DocumentAddConfirmCountFormat));

        /// <summary>Etykieta daty dokumentu.</summary>
        public static string DocumentAddDateLabel => Get(nameof(DocumentAddDateLabel));

        /// <summary>Wskazówka upuszczania plików.</summary>
        public static string DocumentAddDropHint => Get(nameof(DocumentAddDropHint));

        /// <summary>Format opisu duplikatu dokumentu (tytuł).</summary>
        public static string DocumentAddDuplicateSubFormat => Get(nameof(DocumentAddDuplicateSubFormat));

        /// <summary>Tytuł ostrzeżenia o duplikacie.</summary>
        public static string DocumentAddDuplicateTitle => Get(nameof(DocumentAddDuplicateTitle));

        /// <summary>Wskazówka o osobnych dokumentach dla każdego pliku.</summary>
        public static string DocumentAddEachFileHint => Get(nameof(DocumentAddEachFileHint));

        /// <summary>Opis opcji wymuszenia OCR.</summary>
        public static string DocumentAddForceOcrSub => Get(nameof(DocumentAddForceOcrSub));

        /// <summary>Tytuł opcji wymuszenia OCR.</summary>
        public static string DocumentAddForceOcrTitle => Get(nameof(DocumentAddForceOcrTitle));

        /// <summary>Opis opcji bez zachowania oryginału.</summary>
        public static string DocumentAddKeepOriginalOff => Get(nameof(DocumentAddKeepOriginalOff));

        /// <summary>Opis opcji z zachowaniem oryginału.</summary>
        public static string DocumentAddKeepOriginalOn => Get(nameof(DocumentAddKeepOriginalOn));

        /// <summary>Tytuł opcji zachowania oryginału.</summary>
        public static string DocumentAddKeepOriginalTitle => Get(nameof(DocumentAddKeepOriginalTitle));

        /// <summary>Etykieta notatek dokumentu.</summary>
        public static string DocumentAddNotesLabel => Get(nameof(DocumentAddNotesLabel));

        /// <summary>Tekst zastępczy notatek dokumentu.</summary>
        public static string DocumentAddNotesPlaceholder => Get(nameof(DocumentAddNotesPlaceholder));

        /// <summary>Opis niedostępnego OCR.</summary>
        public static string DocumentAddOcrUnavailableSub => Get(nameof(DocumentAddOcrUnavailableSub));

        /// <summary>Tytuł ostrzeżenia o niedostępnym OCR.</summary>
        public static string DocumentAddOcrUnavailableTitle => Get(nameof(DocumentAddOcrUnavailableTitle));

        /// <summary>Wskazówka pola osób.</summary>
        public static string DocumentAddPeopleHint => Get(nameof(DocumentAddPeopleHint));

        /// <summary>Etykieta pola osób.</summary>
        public static string DocumentAddPeopleLabel => Get(nameof(DocumentAddPeopleLabel));

        /// <summary>Podpowiedź usuwania pliku z listy.</summary>
        public static string DocumentAddRemoveFile => Get(nameof(DocumentAddRemoveFile));

        /// <summary>Wskazówka pola tagów.</summary>
        public static string DocumentAddTagsHint => Get(nameof(DocumentAddTagsHint));

        /// <summary>Etykieta pola tagów.</summary>
        public static string DocumentAddTagsLabel => Get(nameof(DocumentAddTagsLabel));

        /// <summary>Tytuł okna dodawania wielu dokumentów.</summary>
        public static string DocumentAddTitleMany => Get(nameof(DocumentAddTitleMany));

        /// <summary>Tytuł okna dodawania dokumentu.</summary>
        public static string DocumentAddTitleOne => Get(nameof(DocumentAddTitleOne));

        /// <summary>Tekst zastępczy tytułu dokumentu.</summary>
        public static string DocumentAddTitlePlaceholder => Get(nameof(DocumentAddTitlePlaceholder));

        /// <summary>Opis nieobsługiwanych plików.</summary>
        public static string DocumentAddUnsupportedSub => Get(nameof(DocumentAddUnsupportedSub));

        /// <summary>Format tytułu nieobsługiwanych plików (nazwy).</summary>
        public static string DocumentAddUnsupportedTitleFormat => Get(nameof(DocumentAddUnsupportedTitleFormat));

        /// <summary>Format pewności OCR (procent).</summary>
        public static string DocumentConfidenceFormat => Get(nameof(DocumentConfidenceFormat));

        /// <summary>Format pytania o usunięcie dokumentu (tytuł).</summary>
        public static string DocumentDeleteBody => Get(nameof(DocumentDeleteBody));

        /// <summary>Tytuł pytania o usunięcie dokumentu.</summary>
        public static string DocumentDeleteTitle => Get(nameof(DocumentDeleteTitle));

        /// <summary>Etykieta przycisku edycji tekstu dokumentu.</summary>
        public static string DocumentEditText => Get(nameof(DocumentEditText));

        /// <summary>Wskazówka edycji tekstu dokumentu.</summary>
        public static string DocumentEditTextHint => Get(nameof(DocumentEditTextHint));

        /// <summary>Etykieta wyjścia z pełnego ekranu.</summary>
        public static string DocumentExitFullScreen => Get(nameof(DocumentExitFullScreen));

        /// <summary>Podpowiedź wyjścia z pełnego ekranu.</summary>
        public static string DocumentExitFullScreenTooltip => Get(nameof(DocumentExitFullScreenTooltip));

        /// <summary>Etykieta filtra zakładu karnego.</summary>
        public static string DocumentFacilityFilterLabel => Get(nameof(DocumentFacilityFilterLabel));

        /// <summary>Podpowiedź filtra zakładu karnego.</summary>
        public static string DocumentFacilityFilterTooltip => Get(nameof(DocumentFacilityFilterTooltip));

        /// <summary>Etykieta pola zakładu karnego dokumentu.</summary>
        public static string DocumentFacilityLabel => Get(nameof(DocumentFacilityLabel));

        /// <summary>Tekst zastępczy wyboru zakładu karnego.</summary>
        public static string DocumentFacilityPickerPlaceholder => Get(nameof(DocumentFacilityPickerPlaceholder));

        /// <summary>Nazwa filtra plików dokumentów.</summary>
        public static string DocumentFilesFilterName => Get(nameof(DocumentFilesFilterName));

        /// <summary>Format wyniku kopii plików dokumentów (liczba, rozmiar).</summary>
        public static string DocumentFilesResultFormat => Get(nameof(DocumentFilesResultFormat));

        /// <summary>Informacja o pominięciu plików dokumentów.</summary>
        public static string DocumentFilesSkipped => Get(nameof(DocumentFilesSkipped));

        /// <summary>Format podsumowania plików dokumentów (liczba, słowo „plik”, rozmiar).</summary>
        public static string DocumentFilesSummaryFormat => Get(nameof(DocumentFilesSummaryFormat));

        /// <summary>Etykieta pełnego ekranu.</summary>
        public static string DocumentFullScreen => Get(nameof(DocumentFullScreen));

        /// <summary>Podpowiedź pełnego ekranu.</summary>
        public static string DocumentFullScreenTooltip => Get(nameof(DocumentFullScreenTooltip));

        /// <summary>Format wiersza zakładów karnych w nagłówku dokumentu.</summary>
        public static string DocumentHeaderFacilitiesFormat => Get(nameof(DocumentHeaderFacilitiesFormat));

        /// <summary>Format wiersza osób w nagłówku dokumentu.</summary>
        public static string DocumentHeaderPeopleFormat => Get(nameof(DocumentHeaderPeopleFormat));

        /// <summary>Format wiersza tagów w nagłówku dokumentu.</summary>
        public static string DocumentHeaderTagsFormat => Get(nameof(DocumentHeaderTagsFormat));

        /// <summary>Format paska trafień (miejsce, numer, liczba).</summary>
        public static string DocumentHitBarFormat => Get(nameof(DocumentHitBarFormat));

        /// <summary>Format pytania o powiązanie dokumentu z osobą (dopasowanie, nazwa).</summary>
        public static string DocumentLinkConfirmBody => Get(nameof(DocumentLinkConfirmBody));

        /// <summary>Tytuł pytania o powiązanie dokumentu.</summary>
        public static string DocumentLinkConfirmTitle => Get(nameof(DocumentLinkConfirmTitle));

        /// <summary>Format liczby dodatkowych osób.</summary>
        public static string DocumentMorePeopleFormat => Get(nameof(DocumentMorePeopleFormat));

        /// <summary>Format liczby dalszych miejsc trafień.</summary>
        public static string DocumentMoreUnitsFormat => Get(nameof(DocumentMoreUnitsFormat));

        /// <summary>Format numeru strony (strona, liczba stron).</summary>
        public static string DocumentPageOfFormat => Get(nameof(DocumentPageOfFormat));

        /// <summary>Tekst zastępczy dodawania osoby.</summary>
        public static string DocumentPersonAddPlaceholder => Get(nameof(DocumentPersonAddPlaceholder));

        /// <summary>Podpowiedź usuwania osoby z dokumentu.</summary>
        public static string DocumentPersonRemoveTooltip => Get(nameof(DocumentPersonRemoveTooltip));

        /// <summary>Format podpowiedzi strony z trafieniami.</summary>
        public static string DocumentPreviewPageHitTooltipFormat => Get(nameof(DocumentPreviewPageHitTooltipFormat));

        /// <summary>Format podpowiedzi strony.</summary>
        public static string DocumentPreviewPageTooltipFormat => Get(nameof(DocumentPreviewPageTooltipFormat));

        /// <summary>Komunikat oczekiwania na podgląd.</summary>
        public static string DocumentPreviewQueued => Get(nameof(DocumentPreviewQueued));

        /// <summary>Komunikat przygotowywania podglądu.</summary>
        public static string DocumentPreviewRunning => Get(nameof(DocumentPreviewRunning));

        /// <summary>Format powiększenia podglądu (procent).</summary>
        public static string DocumentPreviewZoomFormat => Get(nameof(DocumentPreviewZoomFormat));

        /// <summary>Etykieta anulowania bieżącego przetwarzania.</summary>
        public static string DocumentQueueCancelCurrent => Get(nameof(DocumentQueueCancelCurrent));

        /// <summary>Status dodania dokumentu do kolejki.</summary>
        public static string DocumentQueuedForProcessing => Get(nameof(DocumentQueuedForProcessing));

        /// <summary>Status zapisania kopii dokumentu.</summary>
        public static string DocumentSavedCopy => Get(nameof(DocumentSavedCopy));

        /// <summary>Wskazówka o podajniku skanera.</summary>
        public static string DocumentScanAdfHint => Get(nameof(DocumentScanAdfHint));

        /// <summary>Komunikat skanowania w toku.</summary>
        public static string DocumentScanBusy => Get(nameof(DocumentScanBusy));

        /// <summary>Etykieta przycisku pierwszego skanu.</summary>
        public static string DocumentScanButtonFirst => Get(nameof(DocumentScanButtonFirst));

        /// <summary>Etykieta przycisku kolejnego skanu.</summary>
        public static string DocumentScanButtonNext => Get(nameof(DocumentScanButtonNext));

        /// <summary>Tytuł okna skanowania.</summary>
        public static string DocumentScanDialogTitle => Get(nameof(DocumentScanDialogTitle));

        /// <summary>Format nazwy pliku skanu (data i godzina).</summary>
        public static string DocumentScanFileNameFormat => Get(nameof(DocumentScanFileNameFormat));

        /// <summary>Format przycisku zakończenia skanowania (liczba stron).</summary>
        public static string DocumentScanFinishFormat => Get(nameof(DocumentScanFinishFormat));

        /// <summary>Wstęp okna skanowania.</summary>
        public static string DocumentScanIntro => Get(nameof(DocumentScanIntro));

        /// <summary>Informacja o braku zeskanowanych stron.</summary>
        public static string DocumentScanNoPages => Get(nameof(DocumentScanNoPages));

        /// <summary>Słowo „strony” (2–4).</summary>
        public static string DocumentScanPageWordFew => Get(nameof(DocumentScanPageWordFew));

        /// <summary>Słowo „stron” (5 i więcej).</summary>
        public static string DocumentScanPageWordMany => Get(nameof(DocumentScanPageWordMany));

        /// <summary>Słowo „strona” (1).</summary>
        public static string DocumentScanPageWordOne => Get(nameof(DocumentScanPageWordOne));

        /// <summary>Etykieta usuwania ostatniej strony.</summary>
        public static string DocumentScanRemoveLast => Get(nameof(DocumentScanRemoveLast));

        /// <summary>Format liczby zeskanowanych stron (liczba, słowo).</summary>
        public static string DocumentScanScannedFormat => Get(nameof(DocumentScanScannedFormat));

        /// <summary>Format rozmiaru w KB.</summary>
        public static string DocumentSizeKbFormat => Get(nameof(DocumentSizeKbFormat));

        /// <summary>Format rozmiaru w MB.</summary>
        public static string DocumentSizeMbFormat => Get(nameof(DocumentSizeMbFormat));

        /// <summary>Format miejsca trafienia (miejsce, dalsze).</summary>
        public static string DocumentSnippetWhereFormat => Get(nameof(DocumentSnippetWhereFormat));

        /// <summary>Tytuł strony dokumentów.</summary>
        public static string Documents => Get(nameof(Documents));

        /// <summary>Etykieta przycisku dodawania dokumentu.</summary>
        public static string DocumentsAddDocument => Get(nameof(DocumentsAddDocument));

        /// <summary>Etykieta czyszczenia filtrów dokumentów.</summary>
        public static string DocumentsClear => Get(nameof(DocumentsClear));

        /// <summary>Podpowiedź zwijania węzłów drzewa.</summary>
        public static string DocumentsCollapseAllNodesTooltip => Get(nameof(DocumentsCollapseAllNodesTooltip));

        /// <summary>Podpowiedź zwijania panelu.</summary>
        public static string DocumentsCollapsePaneTooltip => Get(nameof(DocumentsCollapsePaneTooltip));

        /// <summary>Podpowiedź widoku zwartych wierszy.</summary>
        public static string DocumentsCompactRowsTooltip => Get(nameof(DocumentsCompactRowsTooltip));

        /// <summary>Format odnośnika do dokumentów głosiciela (liczba).</summary>
        public static string DocumentsCountLinkFormat => Get(nameof(DocumentsCountLinkFormat));

        /// <summary>Podpowiedź daty początkowej filtra.</summary>
        public static string DocumentsDateFromTooltip => Get(nameof(DocumentsDateFromTooltip));

        /// <summary>Podpowiedź daty końcowej filtra.</summary>
        public static string DocumentsDateToTooltip => Get(nameof(DocumentsDateToTooltip));

        /// <summary>Etykieta sugestii wyszukiwania.</summary>
        public static string DocumentsDidYouMeanLabel => Get(nameof(DocumentsDidYouMeanLabel));

        /// <summary>Opis pustej listy dokumentów.</summary>
        public static string DocumentsEmptyNoDocumentsText => Get(nameof(DocumentsEmptyNoDocumentsText));

        /// <summary>Tytuł pustej listy dokumentów.</summary>
        public static string DocumentsEmptyNoDocumentsTitle => Get(nameof(DocumentsEmptyNoDocumentsTitle));

        /// <summary>Komunikat braku wyników wyszukiwania.</summary>
        public static string DocumentsEmptyNoMatch => Get(nameof(DocumentsEmptyNoMatch));

        /// <summary>Podpowiedź rozwijania węzłów drzewa.</summary>
        public static string DocumentsExpandAllNodesTooltip => Get(nameof(DocumentsExpandAllNodesTooltip));

        /// <summary>Podpowiedź rozwijania panelu.</summary>
        public static string DocumentsExpandPaneTooltip => Get(nameof(DocumentsExpandPaneTooltip));

        /// <summary>Tekst zastępczy daty od.</summary>
        public static string DocumentsFilterDateFromWatermark => Get(nameof(DocumentsFilterDateFromWatermark));

        /// <summary>Etykieta filtra daty.</summary>
        public static string DocumentsFilterDateLabel => Get(nameof(DocumentsFilterDateLabel));

        /// <summary>Tekst zastępczy daty do.</summary>
        public static string DocumentsFilterDateToWatermark => Get(nameof(DocumentsFilterDateToWatermark));

        /// <summary>Etykieta filtra rodzaju.</summary>
        public static string DocumentsFilterKindLabel => Get(nameof(DocumentsFilterKindLabel));

        /// <summary>Etykieta filtra osoby.</summary>
        public static string DocumentsFilterPersonLabel => Get(nameof(DocumentsFilterPersonLabel));

        /// <summary>Etykieta filtra tagów.</summary>
        public static string DocumentsFilterTagsLabel => Get(nameof(DocumentsFilterTagsLabel));

        /// <summary>Nagłówek panelu filtrów.</summary>
        public static string DocumentsFiltersTitle => Get(nameof(DocumentsFiltersTitle));

        /// <summary>Nazwa tagu nowych dokumentów.</summary>
        public static string DocumentsInboxTag => Get(nameof(DocumentsInboxTag));

        /// <summary>Format stanu indeksu (dokumenty, rozmiar).</summary>
        public static string DocumentsIndexOkFormat => Get(nameof(DocumentsIndexOkFormat));

        /// <summary>Format stanu indeksu tylko do odczytu (dokumenty, rozmiar).</summary>
        public static string DocumentsIndexReadOnlyFormat => Get(nameof(DocumentsIndexReadOnlyFormat));

        /// <summary>Stan niedostępnego indeksu.</summary>
        public static string DocumentsIndexUnavailable => Get(nameof(DocumentsIndexUnavailable));

        /// <summary>Podpowiedź filtra rodzaju.</summary>
        public static string DocumentsKindFilterTooltip => Get(nameof(DocumentsKindFilterTooltip));

        /// <summary>Etykieta widoku listy.</summary>
        public static string DocumentsLayoutFlat => Get(nameof(DocumentsLayoutFlat));

        /// <summary>Podpowiedź widoku listy.</summary>
        public static string DocumentsLayoutFlatTooltip => Get(nameof(DocumentsLayoutFlatTooltip));

        /// <summary>Etykieta widoku drzewa.</summary>
        public static string DocumentsLayoutTree => Get(nameof(DocumentsLayoutTree));

        /// <summary>Podpowiedź widoku drzewa.</summary>
        public static string DocumentsLayoutTreeTooltip => Get(nameof(DocumentsLayoutTreeTooltip));

        /// <summary>Język OCR: polski.</summary>
        public static string DocumentsOcrLangPolish => Get(nameof(DocumentsOcrLangPolish));

        /// <summary>Język OCR: polski i angielski.</summary>
        public static string DocumentsOcrLangPolishEnglish => Get(nameof(DocumentsOcrLangPolishEnglish));

        /// <summary>Problem OCR: brak biblioteki.</summary>
        public static string DocumentsOcrMissingNative => Get(nameof(DocumentsOcrMissingNative));

        /// <summary>Problem OCR: brak danych językowych.</summary>
        public static string DocumentsOcrMissingTessdata => Get(nameof(DocumentsOcrMissingTessdata));

        /// <summary>Stan OCR: gotowy.</summary>
        public static string DocumentsOcrReady => Get(nameof(DocumentsOcrReady));

        /// <summary>Stan OCR: niedostępny.</summary>
        public static string DocumentsOcrUnavailable => Get(nameof(DocumentsOcrUnavailable));

        /// <summary>Podpowiedź otwarcia dokumentów osoby.</summary>
        public static string DocumentsOpenForOutsiderTooltip => Get(nameof(DocumentsOpenForOutsiderTooltip));

        /// <summary>Podpowiedź otwarcia dokumentów głosiciela.</summary>
        public static string DocumentsOpenForPublisherTooltip => Get(nameof(DocumentsOpenForPublisherTooltip));

        /// <summary>Tekst zastępczy filtra osoby.</summary>
        public static string DocumentsPersonFilterAny => Get(nameof(DocumentsPersonFilterAny));

        /// <summary>Podpowiedź czyszczenia filtra osoby.</summary>
        public static string DocumentsPersonFilterClear => Get(nameof(DocumentsPersonFilterClear));

        /// <summary>Podpowiedź filtra osoby.</summary>
        public static string DocumentsPersonFilterTooltip => Get(nameof(DocumentsPersonFilterTooltip));

        /// <summary>Etykieta przycisku skanowania.</summary>
        public static string DocumentsScan => Get(nameof(DocumentsScan));

        /// <summary>Podpowiedź przycisku skanowania.</summary>
        public static string DocumentsScanTooltip => Get(nameof(DocumentsScanTooltip));

        /// <summary>Tytuł pomocy wyszukiwania.</summary>
        public static string DocumentsSearchHelpTitle => Get(nameof(DocumentsSearchHelpTitle));

        /// <summary>Podpowiedź pomocy wyszukiwania.</summary>
        public static string DocumentsSearchHelpTooltip => Get(nameof(DocumentsSearchHelpTooltip));

        /// <summary>Tekst zastępczy wyszukiwania.</summary>
        public static string DocumentsSearchPlaceholder => Get(nameof(DocumentsSearchPlaceholder));

        /// <summary>Podpowiedź wyszukiwania.</summary>
        public static string DocumentsSearchTooltip => Get(nameof(DocumentsSearchTooltip));

        /// <summary>Wskazówka wyboru dokumentu.</summary>
        public static string DocumentsSelectDocumentHint => Get(nameof(DocumentsSelectDocumentHint));

        /// <summary>Tekst stanu ustawień dokumentów.</summary>
        public static string DocumentsSettingsStatusText => Get(nameof(DocumentsSettingsStatusText));

        /// <summary>Podpowiedź pokazywania usuniętych.</summary>
        public static string DocumentsShowDeletedTooltip => Get(nameof(DocumentsShowDeletedTooltip));

        /// <summary>Etykieta sortowania.</summary>
        public static string DocumentsSortLabel => Get(nameof(DocumentsSortLabel));

        /// <summary>Nagłówek kolumny starszego odpowiedzialnego.</summary>
        public static string ElderName => Get(nameof(ElderName));

        /// <summary>Etykieta przycisku przejścia do grup.</summary>
        public static string GroupsPromptAccept => Get(nameof(GroupsPromptAccept));

        /// <summary>Etykieta przycisku odmowy.</summary>
        public static string GroupsPromptDecline => Get(nameof(GroupsPromptDecline));

        /// <summary>Format pytania o ustawienie grup w nowym roku (rok).</summary>
        public static string GroupsPromptMessage(int year) =>
            string.Format(CultureInfo.CurrentCulture, Get(nameof(GroupsPromptMessage)), year);

        /// <summary>Tytuł pytania o ustawienie grup.</summary>
        public static string GroupsPromptTitle => Get(nameof(GroupsPromptTitle));

        /// <summary>Format pytania o import grup (rok źródłowy, rok docelowy).</summary>
        public static string ImportGroupsConfirmFormat => Get(nameof(ImportGroupsConfirmFormat));

        /// <summary>Tytuł pytania o import grup.</summary>
        public static string ImportGroupsConfirmTitle => Get(nameof(ImportGroupsConfirmTitle));

        /// <summary>Etykieta przycisku instalacji teraz.</summary>
        public static string InstallNowAndRestartAction => Get(nameof(InstallNowAndRestartAction));

        /// <summary>Etykieta przycisku instalacji przy zamknięciu.</summary>
        public static string InstallOnExitAction => Get(nameof(InstallOnExitAction));

        /// <summary>Komunikat nieprawidłowej daty.</summary>
        public static string InvalidIsoDateMessage => Get(nameof(InvalidIsoDateMessage));

        /// <summary>Tekst zastępczy daty.</summary>
        public static string IsoDatePlaceholder => Get(nameof(IsoDatePlaceholder));

        /// <summary>Etykieta liczby problemów.</summary>
        public static string IssuesCountLabel => Get(nameof(IssuesCountLabel));

        /// <summary>Tytuł strony kartoteki.</summary>
        public static string Kartoteka => Get(nameof(Kartoteka));

        /// <summary>Opis strony kartoteki.</summary>
        public static string KartotekaDescription => Get(nameof(KartotekaDescription));

        /// <summary>Etykieta zachowania danych z programu.</summary>
        public static string KeepDbAction => Get(nameof(KeepDbAction));

        /// <summary>Etykieta układu.</summary>
        public static string LayoutLabel => Get(nameof(LayoutLabel));

        /// <summary>Komunikat wczytywania.</summary>
        public static string Loading => Get(nameof(Loading));

        /// <summary>Wskazówka o pominięciu zablokowanych pól.</summary>
        public static string LockedFieldsIgnoredHint => Get(nameof(LockedFieldsIgnoredHint));

        /// <summary>Format liczby dopasowanych (dopasowane, wszystkie).</summary>
        public static string MatchedCountFormat => Get(nameof(MatchedCountFormat));

        /// <summary>Format średniej obecności.</summary>
        public static string MeetingAverageFormat => Get(nameof(MeetingAverageFormat));

        /// <summary>Podpowiedź odwołanego zebrania.</summary>
        public static string MeetingCancelledTooltip => Get(nameof(MeetingCancelledTooltip));

        /// <summary>Podpowiedź zmiany daty zebrania.</summary>
        public static string MeetingChangeDateTooltip => Get(nameof(MeetingChangeDateTooltip));

        /// <summary>Nagłówek kolumny odwołanych.</summary>
        public static string MeetingColumnCancelled => Get(nameof(MeetingColumnCancelled));

        /// <summary>Nagłówek kolumny zebrania.</summary>
        public static string MeetingColumnMeeting => Get(nameof(MeetingColumnMeeting));

        /// <summary>Nagłówek kolumny miesiąca.</summary>
        public static string MeetingColumnMonth => Get(nameof(MeetingColumnMonth));

        /// <summary>Nagłówek kolumny obecnych na miejscu.</summary>
        public static string MeetingColumnOnSite => Get(nameof(MeetingColumnOnSite));

        /// <summary>Nagłówek kolumny obecnych zdalnie.</summary>
        public static string MeetingColumnOnline => Get(nameof(MeetingColumnOnline));

        /// <summary>Nagłówek kolumny sumy.</summary>
        public static string MeetingColumnTotal => Get(nameof(MeetingColumnTotal));

        /// <summary>Komunikat braku danych o zebraniach.</summary>
        public static string MeetingNoData => Get(nameof(MeetingNoData));

        /// <summary>Etykieta liczby zebrań.</summary>
        public static string MeetingNumberOfMeetings => Get(nameof(MeetingNumberOfMeetings));

        /// <summary>Etykieta łącznej obecności.</summary>
        public static string MeetingTotalAttendanceCombined => Get(nameof(MeetingTotalAttendanceCombined));

        /// <summary>Opis strony sprawozdań.</summary>
        public static string MinistryReportDescription => Get(nameof(MinistryReportDescription));

        /// <summary>Etykieta braku w arkuszu.</summary>
        public static string MissingInSheetLabel => Get(nameof(MissingInSheetLabel));

        /// <summary>Nazwa automatyzacji pola miesiąca.</summary>
        public static string MonthAutomationName => Get(nameof(MonthAutomationName));

        /// <summary>Etykieta miesiąca.</summary>
        public static string MonthLabel => Get(nameof(MonthLabel));

        /// <summary>Wstęp eksportu sprawozdań miesięcznych.</summary>
        public static string MonthlyReportExportIntro => Get(nameof(MonthlyReportExportIntro));

        /// <summary>Wstęp importu sprawozdań.</summary>
        public static string MonthlyReportFileIntro => Get(nameof(MonthlyReportFileIntro));

        /// <summary>Opis strony importu sprawozdań.</summary>
        public static string MonthlyReportImportPageDescription => Get(nameof(MonthlyReportImportPageDescription));

        /// <summary>Tytuł strony importu sprawozdań.</summary>
        public static string MonthlyReportImportPageTitle => Get(nameof(MonthlyReportImportPageTitle));

        /// <summary>Nazwa filtra arkuszy sprawozdań.</summary>
        public static string MonthlyReportSheetsFilterName => Get(nameof(MonthlyReportSheetsFilterName));

        /// <summary>Etykieta przesunięcia w dół.</summary>
        public static string MoveDownAction => Get(nameof(MoveDownAction));

        /// <summary>Etykieta przesunięcia w górę.</summary>
        public static string MoveUpAction => Get(nameof(MoveUpAction));

        /// <summary>Nagłówek kolumny pioniera pomocniczego.</summary>
        public static string MrColAux => Get(nameof(MrColAux));

        /// <summary>Nagłówek kolumny godzin.</summary>
        public static string MrColHours => Get(nameof(MrColHours));

        /// <summary>Nagłówek kolumny choroby.</summary>
        public static string MrColIllness => Get(nameof(MrColIllness));

        /// <summary>Nagłówek kolumny innej działalności.</summary>
        public static string MrColOtherActivity => Get(nameof(MrColOtherActivity));

        /// <summary>Nagłówek kolumny opisu innej działalności.</summary>
        public static string MrColOtherActivityDescription => Get(nameof(MrColOtherActivityDescription));

        /// <summary>Nagłówek kolumny udziału w służbie.</summary>
        public static string MrColParticipated => Get(nameof(MrColParticipated));

        /// <summary>Nagłówek kolumny głosiciela.</summary>
        public static string MrColPublisher => Get(nameof(MrColPublisher));

        /// <summary>Nagłówek kolumny uwag.</summary>
        public static string MrColRemarks => Get(nameof(MrColRemarks));

        /// <summary>Nagłówek kolumny studiów.</summary>
        public static string MrColStudies => Get(nameof(MrColStudies));

        /// <summary>Nagłówek kolumny urlopu.</summary>
        public static string MrColVacation => Get(nameof(MrColVacation));

        /// <summary>Przykładowe imię i nazwisko.</summary>
        public static string NamePlaceholderExample => Get(nameof(NamePlaceholderExample));

        /// <summary>Komunikat o wymaganym pliku lokalnym.</summary>
        public static string NeedLocalFile => Get(nameof(NeedLocalFile));

        /// <summary>Format liczby wierszy do poprawy.</summary>
        public static string NeedsFixesCountFormat => Get(nameof(NeedsFixesCountFormat));

        /// <summary>Etykieta nowych aktywnych głosicieli.</summary>
        public static string NewActivePublishersLabel => Get(nameof(NewActivePublishersLabel));

        /// <summary>Etykieta nowych nieaktywnych.</summary>
        public static string NewInactivePublishersLabel => Get(nameof(NewInactivePublishersLabel));

        /// <summary>Tytuł okna nowego roku służbowego.</summary>
        public static string NewServiceYearAction => Get(nameof(NewServiceYearAction));

        /// <summary>Notka o przeniesieniu danych do nowego roku.</summary>
        public static string NewServiceYearCarryForwardNote => Get(nameof(NewServiceYearCarryForwardNote));

        /// <summary>Podpowiedź następnej grupy.</summary>
        public static string NextGroup => Get(nameof(NextGroup));

        /// <summary>Podpowiedź następnego miesiąca.</summary>
        public static string NextMonthTooltip => Get(nameof(NextMonthTooltip));

        /// <summary>Podpowiedź następnej strony.</summary>
        public static string NextPage => Get(nameof(NextPage));

        /// <summary>Etykieta przycisku „Nie”.</summary>
        public static string NoAction => Get(nameof(NoAction));

        /// <summary>Etykieta sprawozdań bez danych.</summary>
        public static string NoDataReportsLabel => Get(nameof(NoDataReportsLabel));

        /// <summary>Podpowiedź przycisku braku danych.</summary>
        public static string NoDataTooltip => Get(nameof(NoDataTooltip));

        /// <summary>Opcja braku grupy.</summary>
        public static string NoGroupOption => Get(nameof(NoGroupOption));

        /// <summary>Etykieta braku sprawozdania.</summary>
        public static string NoReportLabel => Get(nameof(NoReportLabel));

        /// <summary>Komunikat braku danych sprawozdań.</summary>
        public static string NoReportingDataMessage => Get(nameof(NoReportingDataMessage));

        /// <summary>Komunikat braku wyników.</summary>
        public static string NoResultsMessage => Get(nameof(NoResultsMessage));

        /// <summary>Komunikat braku roku służbowego.</summary>
        public static string NoServiceYear => Get(nameof(NoServiceYear));

        /// <summary>Komunikat braku roku z zachętą.</summary>
        public static string NoServiceYearImportOrCreate => Get(nameof(NoServiceYearImportOrCreate));

        /// <summary>Pozycja oznaczająca brak wyboru.</summary>
        public static string NoneSentinel => Get(nameof(NoneSentinel));

        /// <summary>Słowo „brak”.</summary>
        public static string NoneWord => Get(nameof(NoneWord));

        /// <summary>Tekst zastępczy braku wyboru.</summary>
        public static string NotSelectedPlaceholder => Get(nameof(NotSelectedPlaceholder));

        /// <summary>Podpowiedź przycisku braku sprawozdania.</summary>
        public static string NotSubmittedTooltip => Get(nameof(NotSubmittedTooltip));

        /// <summary>Nagłówek kolumny notatki.</summary>
        public static string NoteLabel => Get(nameof(NoteLabel));

        /// <summary>Nagłówek kolumny numeru.</summary>
        public static string Number => Get(nameof(Number));

        /// <summary>Etykieta przycisku OK.</summary>
        public static string OkAction => Get(nameof(OkAction));

        /// <summary>Etykieta otwarcia folderu docelowego.</summary>
        public static string OpenDestinationFolderLabel => Get(nameof(OpenDestinationFolderLabel));

        /// <summary>Etykieta otwarcia istniejącej osoby.</summary>
        public static string OpenExistingAction => Get(nameof(OpenExistingAction));

        /// <summary>Podpowiedź opisu innej działalności.</summary>
        public static string OtherServiceDescriptionTooltip => Get(nameof(OtherServiceDescriptionTooltip));

        /// <summary>Tekst zastępczy opisu innej działalności.</summary>
        public static string OtherServiceDescriptionWatermark => Get(nameof(OtherServiceDescriptionWatermark));

        /// <summary>Podpowiedź godzin innej działalności.</summary>
        public static string OtherServiceHoursTooltip => Get(nameof(OtherServiceHoursTooltip));

        /// <summary>Podpowiedź miesiąca poza okresem pionierskim.</summary>
        public static string OutsidePioneerPeriodTooltip => Get(nameof(OutsidePioneerPeriodTooltip));

        /// <summary>Tytuł strony osób usuniętych ze zboru.</summary>
        public static string Outsiders => Get(nameof(Outsiders));

        /// <summary>Etykieta dodawania osoby.</summary>
        public static string OutsidersAddPerson => Get(nameof(OutsidersAddPerson));

        /// <summary>Podpowiedź dodawania osoby.</summary>
        public static string OutsidersAddPersonTooltip => Get(nameof(OutsidersAddPersonTooltip));

        /// <summary>Etykieta zastosowania terminu do wszystkich.</summary>
        public static string OutsidersApplyToAll => Get(nameof(OutsidersApplyToAll));

        /// <summary>Etykieta zmiany terminu.</summary>
        public static string OutsidersChangeDeadline => Get(nameof(OutsidersChangeDeadline));

        /// <summary>Etykieta czyszczenia filtrów.</summary>
        public static string OutsidersClearFilters => Get(nameof(OutsidersClearFilters));

        /// <summary>Nagłówek kolumny daty kontaktu.</summary>
        public static string OutsidersColumnDate => Get(nameof(OutsidersColumnDate));

        /// <summary>Nagłówek kolumny terminu.</summary>
        public static string OutsidersColumnDeadline => Get(nameof(OutsidersColumnDeadline));

        /// <summary>Nagłówek kolumny imienia i nazwiska.</summary>
        public static string OutsidersColumnName => Get(nameof(OutsidersColumnName));

        /// <summary>Nagłówek kolumny notatek.</summary>
        public static string OutsidersColumnNotes => Get(nameof(OutsidersColumnNotes));

        /// <summary>Nagłówek kolumny odpowiedzialnego starszego.</summary>
        public static string OutsidersColumnResponsible => Get(nameof(OutsidersColumnResponsible));

        /// <summary>Nagłówek kolumny wyniku.</summary>
        public static string OutsidersColumnResult => Get(nameof(OutsidersColumnResult));

        /// <summary>Etykieta daty kontaktu.</summary>
        public static string OutsidersContactDate => Get(nameof(OutsidersContactDate));

        /// <summary>Etykieta notatek z kontaktu.</summary>
        public static string OutsidersContactNotes => Get(nameof(OutsidersContactNotes));

        /// <summary>Tekst zastępczy notatek z kontaktu.</summary>
        public static string OutsidersContactNotesPlaceholder => Get(nameof(OutsidersContactNotesPlaceholder));

        /// <summary>Wskazówka okna terminów.</summary>
        public static string OutsidersDeadlineFlyoutHint => Get(nameof(OutsidersDeadlineFlyoutHint));

        /// <summary>Nagłówek terminów okresów.</summary>
        public static string OutsidersDeadlineForEachPeriod => Get(nameof(OutsidersDeadlineForEachPeriod));

        /// <summary>Format opisu własnego terminu.</summary>
        public static string OutsidersDeadlineMetaManualFormat => Get(nameof(OutsidersDeadlineMetaManualFormat));

        /// <summary>Format opisu wspólnego terminu.</summary>
        public static string OutsidersDeadlineMetaSharedFormat => Get(nameof(OutsidersDeadlineMetaSharedFormat));

        /// <summary>Etykieta usuwania osoby.</summary>
        public static string OutsidersDeletePerson => Get(nameof(OutsidersDeletePerson));

        /// <summary>Tytuł okna dodawania osoby.</summary>
        public static string OutsidersDialogAddTitle => Get(nameof(OutsidersDialogAddTitle));

        /// <summary>Etykieta danych kontaktowych osoby.</summary>
        public static string OutsidersDialogContactInfo => Get(nameof(OutsidersDialogContactInfo));

        /// <summary>Tekst zastępczy danych kontaktowych.</summary>
        public static string OutsidersDialogContactInfoPlaceholder => Get(nameof(OutsidersDialogContactInfoPlaceholder));

        /// <summary>Format nagłówka sekcji kontaktów (rok).</summary>
        public static string OutsidersDialogContactSectionFormat => Get(nameof(OutsidersDialogContactSectionFormat));

        /// <summary>Format opisu duplikatu osoby (nazwa).</summary>
        public static string OutsidersDialogDuplicateSubFormat => Get(nameof(OutsidersDialogDuplicateSubFormat));

        /// <summary>Tytuł ostrzeżenia o duplikacie.</summary>
        public static string OutsidersDialogDuplicateTitle => Get(nameof(OutsidersDialogDuplicateTitle));

        /// <summary>Tytuł okna edycji osoby.</summary>
        public static string OutsidersDialogEditTitle => Get(nameof(OutsidersDialogEditTitle));

        /// <summary>Etykieta imienia i nazwiska.</summary>
        public static string OutsidersDialogFullName => Get(nameof(OutsidersDialogFullName));

        /// <summary>Tekst zastępczy imienia i nazwiska.</summary>
        public static string OutsidersDialogFullNamePlaceholder => Get(nameof(OutsidersDialogFullNamePlaceholder));

        /// <summary>Wskazówka o zablokowanych polach.</summary>
        public static string OutsidersDialogLockedHint => Get(nameof(OutsidersDialogLockedHint));

        /// <summary>Etykieta notatek.</summary>
        public static string OutsidersDialogNotes => Get(nameof(OutsidersDialogNotes));

        /// <summary>Tekst zastępczy notatek.</summary>
        public static string OutsidersDialogNotesPlaceholder => Get(nameof(OutsidersDialogNotesPlaceholder));

        /// <summary>Nagłówek sekcji osoby.</summary>
        public static string OutsidersDialogPersonSection => Get(nameof(OutsidersDialogPersonSection));

        /// <summary>Etykieta daty usunięcia.</summary>
        public static string OutsidersDialogRemovalDate => Get(nameof(OutsidersDialogRemovalDate));

        /// <summary>Etykieta odpowiedzialnego starszego.</summary>
        public static string OutsidersDialogResponsible => Get(nameof(OutsidersDialogResponsible));

        /// <summary>Wskazówka odpowiedzialnego starszego.</summary>
        public static string OutsidersDialogResponsibleHint => Get(nameof(OutsidersDialogResponsibleHint));

        /// <summary>Etykieta edycji osoby.</summary>
        public static string OutsidersEditPerson => Get(nameof(OutsidersEditPerson));

        /// <summary>Komunikat braku pasujących osób.</summary>
        public static string OutsidersEmptyNoMatch => Get(nameof(OutsidersEmptyNoMatch));

        /// <summary>Komunikat pustego wykazu.</summary>
        public static string OutsidersEmptyNoPeople => Get(nameof(OutsidersEmptyNoPeople));

        /// <summary>Wstęp eksportu wykazu.</summary>
        public static string OutsidersExportIntro => Get(nameof(OutsidersExportIntro));

        /// <summary>Format wyniku eksportu (osoby, pliki, okres, rok, miejsce).</summary>
        public static string OutsidersExportResultFormat => Get(nameof(OutsidersExportResultFormat));

        /// <summary>Tytuł kroku opcji eksportu.</summary>
        public static string OutsidersExportStepOptionsTitle => Get(nameof(OutsidersExportStepOptionsTitle));

        /// <summary>Etykieta filtra nieudanych kontaktów.</summary>
        public static string OutsidersFilterFailed => Get(nameof(OutsidersFilterFailed));

        /// <summary>Podpowiedź filtra nieudanych kontaktów.</summary>
        public static string OutsidersFilterFailedTooltip => Get(nameof(OutsidersFilterFailedTooltip));

        /// <summary>Etykieta filtra po terminie.</summary>
        public static string OutsidersFilterOverdue => Get(nameof(OutsidersFilterOverdue));

        /// <summary>Podpowiedź filtra po terminie.</summary>
        public static string OutsidersFilterOverdueTooltip => Get(nameof(OutsidersFilterOverdueTooltip));

        /// <summary>Etykieta filtra udanych kontaktów.</summary>
        public static string OutsidersFilterSucceeded => Get(nameof(OutsidersFilterSucceeded));

        /// <summary>Podpowiedź filtra udanych kontaktów.</summary>
        public static string OutsidersFilterSucceededTooltip => Get(nameof(OutsidersFilterSucceededTooltip));

        /// <summary>Etykieta filtra do zrobienia.</summary>
        public static string OutsidersFilterTodo => Get(nameof(OutsidersFilterTodo));

        /// <summary>Podpowiedź filtra do zrobienia.</summary>
        public static string OutsidersFilterTodoTooltip => Get(nameof(OutsidersFilterTodoTooltip));

        /// <summary>Wstęp importu wykazu.</summary>
        public static string OutsidersImportFileIntro => Get(nameof(OutsidersImportFileIntro));

        /// <summary>Dopisek własnego terminu.</summary>
        public static string OutsidersManualDeadlineSuffix => Get(nameof(OutsidersManualDeadlineSuffix));

        /// <summary>Podpowiedź własnego terminu.</summary>
        public static string OutsidersManualDeadlineTooltip => Get(nameof(OutsidersManualDeadlineTooltip));

        /// <summary>Etykieta nadpisania własnych terminów.</summary>
        public static string OutsidersOverrideManualDeadlines => Get(nameof(OutsidersOverrideManualDeadlines));

        /// <summary>Nazwa pierwszego okresu kontaktu.</summary>
        public static string OutsidersPeriod1 => Get(nameof(OutsidersPeriod1));

        /// <summary>Etykieta pierwszego okresu.</summary>
        public static string OutsidersPeriod1Colon => Get(nameof(OutsidersPeriod1Colon));

        /// <summary>Nazwa drugiego okresu kontaktu.</summary>
        public static string OutsidersPeriod2 => Get(nameof(OutsidersPeriod2));

        /// <summary>Etykieta drugiego okresu.</summary>
        public static string OutsidersPeriod2Colon => Get(nameof(OutsidersPeriod2Colon));

        /// <summary>Etykieta terminów okresów.</summary>
        public static string OutsidersPeriodDeadlines => Get(nameof(OutsidersPeriodDeadlines));

        /// <summary>Podpowiedź terminów okresów.</summary>
        public static string OutsidersPeriodDeadlinesTooltip => Get(nameof(OutsidersPeriodDeadlinesTooltip));

        /// <summary>Format podpowiedzi okresu (okres, stan, dopisek, starszy).</summary>
        public static string OutsidersPillTooltipFormat => Get(nameof(OutsidersPillTooltipFormat));

        /// <summary>Etykieta odpowiedzialnego starszego.</summary>
        public static string OutsidersResponsibleElder => Get(nameof(OutsidersResponsibleElder));

        /// <summary>Brak przydzielonego starszego.</summary>
        public static string OutsidersResponsibleUnassigned => Get(nameof(OutsidersResponsibleUnassigned));

        /// <summary>Etykieta przywrócenia wspólnego terminu.</summary>
        public static string OutsidersRestoreSharedDeadline => Get(nameof(OutsidersRestoreSharedDeadline));

        /// <summary>Wynik kontaktu: nieudany.</summary>
        public static string OutsidersResultFailed => Get(nameof(OutsidersResultFailed));

        /// <summary>Etykieta wyniku kontaktu.</summary>
        public static string OutsidersResultLabel => Get(nameof(OutsidersResultLabel));

        /// <summary>Wynik kontaktu: brak próby.</summary>
        public static string OutsidersResultNotAttempted => Get(nameof(OutsidersResultNotAttempted));

        /// <summary>Wynik kontaktu: udany.</summary>
        public static string OutsidersResultSucceeded => Get(nameof(OutsidersResultSucceeded));

        /// <summary>Etykieta kopiowania z pierwszego okresu.</summary>
        public static string OutsidersSameAsFirst => Get(nameof(OutsidersSameAsFirst));

        /// <summary>Podpowiedź kopiowania z pierwszego okresu.</summary>
        public static string OutsidersSameAsFirstTooltip => Get(nameof(OutsidersSameAsFirstTooltip));

        /// <summary>Wskazówka wyboru osoby.</summary>
        public static string OutsidersSelectPersonHint => Get(nameof(OutsidersSelectPersonHint));

        /// <summary>Stan: skontaktowano.</summary>
        public static string OutsidersStatusContacted => Get(nameof(OutsidersStatusContacted));

        /// <summary>Format stanu skontaktowania (data).</summary>
        public static string OutsidersStatusContactedFormat => Get(nameof(OutsidersStatusContactedFormat));

        /// <summary>Stan: kontakt nieudany.</summary>
        public static string OutsidersStatusFailed => Get(nameof(OutsidersStatusFailed));

        /// <summary>Format stanu nieudanego kontaktu (data).</summary>
        public static string OutsidersStatusFailedFormat => Get(nameof(OutsidersStatusFailedFormat));

        /// <summary>Format stanu po terminie (termin).</summary>
        public static string OutsidersStatusOverdueFormat => Get(nameof(OutsidersStatusOverdueFormat));

        /// <summary>Format stanu oczekującego (termin).</summary>
        public static string OutsidersStatusPendingFormat => Get(nameof(OutsidersStatusPendingFormat));

        /// <summary>Podpowiedź własnego terminu w tabeli.</summary>
        public static string OutsidersTableDeadlineTooltipManual => Get(nameof(OutsidersTableDeadlineTooltipManual));

        /// <summary>Podpowiedź wspólnego terminu w tabeli.</summary>
        public static string OutsidersTableDeadlineTooltipShared => Get(nameof(OutsidersTableDeadlineTooltipShared));

        /// <summary>Opcja braku starszego.</summary>
        public static string OutsidersUnassignedElder => Get(nameof(OutsidersUnassignedElder));

        /// <summary>Etykieta widoku kart.</summary>
        public static string OutsidersViewCards => Get(nameof(OutsidersViewCards));

        /// <summary>Podpowiedź widoku kart.</summary>
        public static string OutsidersViewCardsTooltip => Get(nameof(OutsidersViewCardsTooltip));

        /// <summary>Etykieta widoku tabeli.</summary>
        public static string OutsidersViewTable => Get(nameof(OutsidersViewTable));

        /// <summary>Podpowiedź widoku tabeli.</summary>
        public static string OutsidersViewTableTooltip => Get(nameof(OutsidersViewTableTooltip));

        /// <summary>Nagłówek kolumny terminu.</summary>
        public static string OverdueAt => Get(nameof(OverdueAt));

        /// <summary>Etykieta nadzorcy i pomocnika.</summary>
        public static string OverseerAndAssistant => Get(nameof(OverseerAndAssistant));

        /// <summary>Podpis roli nadzorcy grupy.</summary>
        public static string OverseerCaption => Get(nameof(OverseerCaption));

        /// <summary>Etykieta nadpisania.</summary>
        public static string OverwriteAction => Get(nameof(OverwriteAction));

        /// <summary>Etykieta stronicowania.</summary>
        public static string Paging => Get(nameof(Paging));

        /// <summary>Podpowiedź udziału w służbie.</summary>
        public static string ParticipatedTooltip => Get(nameof(ParticipatedTooltip));

        /// <summary>Etykieta pola hasła.</summary>
        public static string PasswordFieldLabel => Get(nameof(PasswordFieldLabel));

        /// <summary>Tekst zastępczy hasła.</summary>
        public static string PasswordPlaceholder => Get(nameof(PasswordPlaceholder));

        /// <summary>Tekst zastępczy hasła do PDF.</summary>
        public static string PasswordToOpenPdfPlaceholder => Get(nameof(PasswordToOpenPdfPlaceholder));

        /// <summary>Etykieta plików PDF.</summary>
        public static string PdfFilesLabel => Get(nameof(PdfFilesLabel));

        /// <summary>Etykieta liczby na stronę.</summary>
        public static string PerPage => Get(nameof(PerPage));

        /// <summary>Podpis procentu.</summary>
        public static string PercentCaption => Get(nameof(PercentCaption));

        /// <summary>Opcja od początku roku.</summary>
        public static string PeriodFromStartOfYear => Get(nameof(PeriodFromStartOfYear));

        /// <summary>Opcja do końca roku.</summary>
        public static string PeriodToEndOfYear => Get(nameof(PeriodToEndOfYear));

        /// <summary>Nagłówek sekcji danych osobowych.</summary>
        public static string PersonalDataSectionLabel => Get(nameof(PersonalDataSectionLabel));

        /// <summary>Etykieta telefonu.</summary>
        public static string PhoneLabel => Get(nameof(PhoneLabel));

        /// <summary>Tekst zastępczy numeru telefonu.</summary>
        public static string PhoneNumberPlaceholder => Get(nameof(PhoneNumberPlaceholder));

        /// <summary>Tekst zastępczy telefonu.</summary>
        public static string PhonePlaceholder => Get(nameof(PhonePlaceholder));

        /// <summary>Etykieta wyboru.</summary>
        public static string PickAction => Get(nameof(PickAction));

        /// <summary>Podpowiedź wyboru plików.</summary>
        public static string PickFilesActionTooltip => Get(nameof(PickFilesActionTooltip));

        /// <summary>Etykieta wyboru plików.</summary>
        public static string PickFilesEllipsisAction => Get(nameof(PickFilesEllipsisAction));

        /// <summary>Etykieta wyboru folderu.</summary>
        public static string PickFolderAction => Get(nameof(PickFolderAction));

        /// <summary>Wskazówka wyboru folderu.</summary>
        public static string PickFolderHint => Get(nameof(PickFolderHint));

        /// <summary>Podpowiedź wyboru z kalendarza.</summary>
        public static string PickFromCalendarTooltip => Get(nameof(PickFromCalendarTooltip));

        /// <summary>Tytuł analizy pionierów.</summary>
        public static string PioneerAnalysis => Get(nameof(PioneerAnalysis));

        /// <summary>Nagłówek kolumny godzin zaliczonych.</summary>
        public static string PioneerAnalysisColumnCredited => Get(nameof(PioneerAnalysisColumnCredited));

        /// <summary>Nagłówek kolumny oznaczeń.</summary>
        public static string PioneerAnalysisColumnFlags => Get(nameof(PioneerAnalysisColumnFlags));

        /// <summary>Format podpowiedzi progu kontynuacji (godziny).</summary>
        public static string PioneerAnalysisContinuationThresholdTooltip => Get(nameof(PioneerAnalysisContinuationThresholdTooltip));

        /// <summary>Opis analizy pionierów.</summary>
        public static string PioneerAnalysisDescription => Get(nameof(PioneerAnalysisDescription));

        /// <summary>Komunikat braku pionierów.</summary>
        public static string PioneerAnalysisEmpty => Get(nameof(PioneerAnalysisEmpty));

        /// <summary>Format etykiety postępu celu (godziny).</summary>
        public static string PioneerAnalysisFigGoalProgress => Get(nameof(PioneerAnalysisFigGoalProgress));

        /// <summary>Etykieta prognozy.</summary>
        public static string PioneerAnalysisForwardBadge => Get(nameof(PioneerAnalysisForwardBadge));

        /// <summary>Podpowiedź prognozy.</summary>
        public static string PioneerAnalysisForwardBadgeTooltip => Get(nameof(PioneerAnalysisForwardBadgeTooltip));

        /// <summary>Format prognozy zgodnej z tempem (średnia, miesiące).</summary>
        public static string PioneerAnalysisForwardOnPaceFormat => Get(nameof(PioneerAnalysisForwardOnPaceFormat));

        /// <summary>Format prognozy z niedoborem (średnia, miesiące, niedobór).</summary>
        public static string PioneerAnalysisForwardShortfallFormat => Get(nameof(PioneerAnalysisForwardShortfallFormat));

        /// <summary>Format podpowiedzi celu (cel okresu, cel roczny, miesiące, próg).</summary>
        public static string PioneerAnalysisForwardTargetTooltip => Get(nameof(PioneerAnalysisForwardTargetTooltip));

        /// <summary>Format błędu wczytywania analizy.</summary>
        public static string PioneerAnalysisLoadErrorFormat => Get(nameof(PioneerAnalysisLoadErrorFormat));

        /// <summary>Oznaczenie ograniczonych możliwości.</summary>
        public static string PioneerAnalysisMarkerLimited => Get(nameof(PioneerAnalysisMarkerLimited));

        /// <summary>Oznaczenie do omówienia.</summary>
        public static string PioneerAnalysisMarkerReview => Get(nameof(PioneerAnalysisMarkerReview));

        /// <summary>Oznaczenie szczególnych względów.</summary>
        public static string PioneerAnalysisMarkerSpecial => Get(nameof(PioneerAnalysisMarkerSpecial));

        /// <summary>Format ostrzeżenia o niskiej średniej (godziny).</summary>
        public static string PioneerAnalysisMarkerWarn => Get(nameof(PioneerAnalysisMarkerWarn));

        /// <summary>Nagłówek kolumny średniej.</summary>
        public static string PioneerAnalysisMetricAvg => Get(nameof(PioneerAnalysisMetricAvg));

        /// <summary>Podpowiedź wyboru miesiąca analizy.</summary>
        public static string PioneerAnalysisMonthTooltip => Get(nameof(PioneerAnalysisMonthTooltip));

        /// <summary>Podpowiedź stronicowania analizy.</summary>
        public static string PioneerAnalysisPagingTooltip => Get(nameof(PioneerAnalysisPagingTooltip));

        /// <summary>Format błędu zapisu wiersza analizy.</summary>
        public static string PioneerAnalysisRowSaveErrorFormat => Get(nameof(PioneerAnalysisRowSaveErrorFormat));

        /// <summary>Etykieta pokazywania zakończonych.</summary>
        public static string PioneerAnalysisShowEnded => Get(nameof(PioneerAnalysisShowEnded));

        /// <summary>Format etykiety pokazywania zakończonych (liczba).</summary>
        public static string PioneerAnalysisShowEndedFormat => Get(nameof(PioneerAnalysisShowEndedFormat));

        /// <summary>Podpowiedź pokazywania zakończonych.</summary>
        public static string PioneerAnalysisShowEndedTooltip => Get(nameof(PioneerAnalysisShowEndedTooltip));

        /// <summary>Format statusu analizy (pionierzy, oznaczeni).</summary>
        public static string PioneerAnalysisStatusFormat => Get(nameof(PioneerAnalysisStatusFormat));

        /// <summary>Etykieta prognozy końcowej.</summary>
        public static string PioneerAnalysisTrailingForecast => Get(nameof(PioneerAnalysisTrailingForecast));

        /// <summary>Format wskazówki ostrzeżenia (godziny).</summary>
        public static string PioneerAnalysisWarnHint => Get(nameof(PioneerAnalysisWarnHint));

        /// <summary>Format opisu okna analizy (cel, próg, średnia, okres).</summary>
        public static string PioneerAnalysisWindowHint => Get(nameof(PioneerAnalysisWindowHint));

        /// <summary>Format podtytułu skróconej analizy (cel, próg, średnia).</summary>
        public static string PioneerMiniAnalysisSubtitle => Get(nameof(PioneerMiniAnalysisSubtitle));

        /// <summary>Nagłówek okresu pionierskiego i uwag rocznych.</summary>
        public static string PioneerPeriodAndAnnualRemarks => Get(nameof(PioneerPeriodAndAnnualRemarks));

        /// <summary>Tytuł strony pionierów.</summary>
        public static string Pioneers => Get(nameof(Pioneers));

        /// <summary>Komunikat braku pionierów pomocniczych.</summary>
        public static string PioneersAuxiliaryEmpty => Get(nameof(PioneersAuxiliaryEmpty));

        /// <summary>Opis strony pionierów.</summary>
        public static string PioneersDescription => Get(nameof(PioneersDescription));

        /// <summary>Komunikat braku miesięcy.</summary>
        public static string PioneersNoMonths => Get(nameof(PioneersNoMonths));

        /// <summary>Komunikat braku pionierów stałych.</summary>
        public static string PioneersRegularEmpty => Get(nameof(PioneersRegularEmpty));

        /// <summary>Podpowiedź poprzedniej grupy.</summary>
        public static string PreviousGroup => Get(nameof(PreviousGroup));

        /// <summary>Podpowiedź poprzedniego miesiąca.</summary>
        public static string PreviousMonthTooltip => Get(nameof(PreviousMonthTooltip));

        /// <summary>Podpowiedź poprzedniej strony.</summary>
        public static string PreviousPage => Get(nameof(PreviousPage));

        /// <summary>Opcja wyboru głosiciela.</summary>
        public static string PrisonAssignFormChoose => Get(nameof(PrisonAssignFormChoose));

        /// <summary>Etykieta głosiciela ze zboru.</summary>
        public static string PrisonAssignFormCongregationPublisher => Get(nameof(PrisonAssignFormCongregationPublisher));

        /// <summary>Etykieta koordynatora.</summary>
        public static string PrisonAssignFormCoordinator => Get(nameof(PrisonAssignFormCoordinator));

        /// <summary>Format informacji o zmianie koordynatora.</summary>
        public static string PrisonAssignFormCoordinatorMoveFormat => Get(nameof(PrisonAssignFormCoordinatorMoveFormat));

        /// <summary>Informacja o nowym koordynatorze.</summary>
        public static string PrisonAssignFormCoordinatorNew => Get(nameof(PrisonAssignFormCoordinatorNew));

        /// <summary>Nagłówek sekcji wstępu do zakładu.</summary>
        public static string PrisonAssignFormEntrySection => Get(nameof(PrisonAssignFormEntrySection));

        /// <summary>Opcja głosiciela spoza zboru.</summary>
        public static string PrisonAssignFormExternal => Get(nameof(PrisonAssignFormExternal));

        /// <summary>Wskazówka głosiciela spoza zboru.</summary>
        public static string PrisonAssignFormExternalHint => Get(nameof(PrisonAssignFormExternalHint));

        /// <summary>Etykieta głosiciela spoza zboru.</summary>
        public static string PrisonAssignFormExternalPublisher => Get(nameof(PrisonAssignFormExternalPublisher));

        /// <summary>Opcja głosiciela ze zboru.</summary>
        public static string PrisonAssignFormFromCongregation => Get(nameof(PrisonAssignFormFromCongregation));

        /// <summary>Opcja nowego głosiciela spoza zboru.</summary>
        public static string PrisonAssignFormNewExternal => Get(nameof(PrisonAssignFormNewExternal));

        /// <summary>Etykieta przepustki.</summary>
        public static string PrisonAssignFormPermit => Get(nameof(PrisonAssignFormPermit));

        /// <summary>Wskazówka przepustki.</summary>
        public static string PrisonAssignFormPermitHint => Get(nameof(PrisonAssignFormPermitHint));

        /// <summary>Etykieta głosiciela.</summary>
        public static string PrisonAssignFormPublisher => Get(nameof(PrisonAssignFormPublisher));

        /// <summary>Etykieta źródła głosiciela.</summary>
        public static string PrisonAssignFormSource => Get(nameof(PrisonAssignFormSource));

        /// <summary>Tytuł formularza przydziału.</summary>
        public static string PrisonAssignPublisher => Get(nameof(PrisonAssignPublisher));

        /// <summary>Wskazówka zapisu przydziału.</summary>
        public static string PrisonAssignSaveHint => Get(nameof(PrisonAssignSaveHint));

        /// <summary>Podpowiedź edycji przydziału.</summary>
        public static string PrisonAssignmentEditTooltip => Get(nameof(PrisonAssignmentEditTooltip));

        /// <summary>Format opisu głosiciela spoza zboru (zbór).</summary>
        public static string PrisonAssignmentExternalFormat => Get(nameof(PrisonAssignmentExternalFormat));

        /// <summary>Opis głosiciela ze zboru.</summary>
        public static string PrisonAssignmentMember => Get(nameof(PrisonAssignmentMember));

        /// <summary>Podpowiedź usuwania przydziału.</summary>
        public static string PrisonAssignmentRemoveTooltip => Get(nameof(PrisonAssignmentRemoveTooltip));

        /// <summary>Format statusu usunięcia przydziału (nazwa).</summary>
        public static string PrisonAssignmentRemovedFormat => Get(nameof(PrisonAssignmentRemovedFormat));

        /// <summary>Status aktualizacji przydziału.</summary>
        public static string PrisonAssignmentUpdated => Get(nameof(PrisonAssignmentUpdated));

        /// <summary>Format liczby ochrzczonych.</summary>
        public static string PrisonBaptizedCountFormat => Get(nameof(PrisonBaptizedCountFormat));

        /// <summary>Krótki format liczby ochrzczonych.</summary>
        public static string PrisonBaptizedShortFormat => Get(nameof(PrisonBaptizedShortFormat));

        /// <summary>Nagłówek kolumny ochrzczonych.</summary>
        public static string PrisonColumnBaptized => Get(nameof(PrisonColumnBaptized));

        /// <summary>Nagłówek kolumny zainteresowanych.</summary>
        public static string PrisonColumnInterested => Get(nameof(PrisonColumnInterested));

        /// <summary>Nagłówek kolumny notatek.</summary>
        public static string PrisonColumnNotes => Get(nameof(PrisonColumnNotes));

        /// <summary>Nagłówek kolumny telefonu.</summary>
        public static string PrisonColumnPhone => Get(nameof(PrisonColumnPhone));

        /// <summary>Nagłówek kolumny głosicieli.</summary>
        public static string PrisonColumnPublishers => Get(nameof(PrisonColumnPublishers));

        /// <summary>Oznaczenie koordynatora.</summary>
        public static string PrisonCoordinatorBadge => Get(nameof(PrisonCoordinatorBadge));

        /// <summary>Podpowiedź oznaczenia koordynatora.</summary>
        public static string PrisonCoordinatorBadgeTooltip => Get(nameof(PrisonCoordinatorBadgeTooltip));

        /// <summary>Etykieta powrotu do edycji.</summary>
        public static string PrisonDiscardCancel => Get(nameof(PrisonDiscardCancel));

        /// <summary>Etykieta odrzucenia zmian.</summary>
        public static string PrisonDiscardConfirm => Get(nameof(PrisonDiscardConfirm));

        /// <summary>Pytanie o odrzucenie zmian.</summary>
        public static string PrisonDiscardMessage => Get(nameof(PrisonDiscardMessage));

        /// <summary>Tytuł pytania o odrzucenie zmian.</summary>
        public static string PrisonDiscardTitle => Get(nameof(PrisonDiscardTitle));

        /// <summary>Format podpowiedzi wydania (źródło, data).</summary>
        public static string PrisonEditionTooltipFormat => Get(nameof(PrisonEditionTooltipFormat));

        /// <summary>Etykieta dodawania głosiciela spoza zboru.</summary>
        public static string PrisonExternalAdd => Get(nameof(PrisonExternalAdd));

        /// <summary>Nagłówek kolumny zboru.</summary>
        public static string PrisonExternalColumnCongregation => Get(nameof(PrisonExternalColumnCongregation));

        /// <summary>Nagłówek kolumny zakładów.</summary>
        public static string PrisonExternalColumnFacilities => Get(nameof(PrisonExternalColumnFacilities));

        /// <summary>Nagłówek kolumny imienia i nazwiska.</summary>
        public static string PrisonExternalColumnName => Get(nameof(PrisonExternalColumnName));

        /// <summary>Etykieta zboru macierzystego.</summary>
        public static string PrisonExternalCongregation => Get(nameof(PrisonExternalCongregation));

        /// <summary>Tekst zastępczy zboru.</summary>
        public static string PrisonExternalCongregationPlaceholder => Get(nameof(PrisonExternalCongregationPlaceholder));

        /// <summary>Podpowiedź usuwania głosiciela spoza zboru.</summary>
        public static string PrisonExternalDeleteTooltip => Get(nameof(PrisonExternalDeleteTooltip));

        /// <summary>Podpowiedź edycji głosiciela spoza zboru.</summary>
        public static string PrisonExternalEditTooltip => Get(nameof(PrisonExternalEditTooltip));

        /// <summary>Etykieta e-maila.</summary>
        public static string PrisonExternalEmail => Get(nameof(PrisonExternalEmail));

        /// <summary>Komunikat pustej listy.</summary>
        public static string PrisonExternalEmpty => Get(nameof(PrisonExternalEmpty));

        /// <summary>Etykieta imienia.</summary>
        public static string PrisonExternalFirstNameLabel => Get(nameof(PrisonExternalFirstNameLabel));

        /// <summary>Opis strony głosicieli spoza zboru.</summary>
        public static string PrisonExternalIntro => Get(nameof(PrisonExternalIntro));

        /// <summary>Etykieta nazwiska.</summary>
        public static string PrisonExternalLastNameLabel => Get(nameof(PrisonExternalLastNameLabel));

        /// <summary>Okruszek nowego głosiciela.</summary>
        public static string PrisonExternalNewCrumb => Get(nameof(PrisonExternalNewCrumb));

        /// <summary>Informacja o braku przydziału.</summary>
        public static string PrisonExternalNotAssigned => Get(nameof(PrisonExternalNotAssigned));

        /// <summary>Etykieta notatek.</summary>
        public static string PrisonExternalNotes => Get(nameof(PrisonExternalNotes));

        /// <summary>Etykieta telefonu.</summary>
        public static string PrisonExternalPhone => Get(nameof(PrisonExternalPhone));

        /// <summary>Tytuł listy głosicieli spoza zboru.</summary>
        public static string PrisonExternalPublishers => Get(nameof(PrisonExternalPublishers));

        /// <summary>Wskazówka zapisu.</summary>
        public static string PrisonExternalSaveHint => Get(nameof(PrisonExternalSaveHint));

        /// <summary>Format statusu zapisu (nazwa).</summary>
        public static string PrisonExternalSavedFormat => Get(nameof(PrisonExternalSavedFormat));

        /// <summary>Nagłówek sekcji kontaktu.</summary>
        public static string PrisonExternalSectionContact => Get(nameof(PrisonExternalSectionContact));

        /// <summary>Nagłówek sekcji osoby.</summary>
        public static string PrisonExternalSectionPerson => Get(nameof(PrisonExternalSectionPerson));

        /// <summary>Format statusu listy (liczba).</summary>
        public static string PrisonExternalStatusFormat => Get(nameof(PrisonExternalStatusFormat));

        /// <summary>Tytuł strony zakładów karnych.</summary>
        public static string PrisonFacilities => Get(nameof(PrisonFacilities));

        /// <summary>Format statusu listy zakładów (liczba).</summary>
        public static string PrisonFacilitiesStatusFormat => Get(nameof(PrisonFacilitiesStatusFormat));

        /// <summary>Status dodania zakładu.</summary>
        public static string PrisonFacilityAdded => Get(nameof(PrisonFacilityAdded));

        /// <summary>Nagłówek karty osoby kontaktowej.</summary>
        public static string PrisonFacilityContactCard => Get(nameof(PrisonFacilityContactCard));

        /// <summary>Format koordynatora (nazwa).</summary>
        public static string PrisonFacilityCoordinatorFormat => Get(nameof(PrisonFacilityCoordinatorFormat));

        /// <summary>Nagłówek karty dyrektora.</summary>
        public static string PrisonFacilityDirectorCard => Get(nameof(PrisonFacilityDirectorCard));

        /// <summary>Etykieta otwarcia dokumentów zakładu.</summary>
        public static string PrisonFacilityDocumentsOpen => Get(nameof(PrisonFacilityDocumentsOpen));

        /// <summary>Wskazówka wyboru dokumentów.</summary>
        public static string PrisonFacilityDocumentsSelectHint => Get(nameof(PrisonFacilityDocumentsSelectHint));

        /// <summary>Etykieta e-maila.</summary>
        public static string PrisonFacilityEmailLabel => Get(nameof(PrisonFacilityEmailLabel));

        /// <summary>Etykieta miejscowości.</summary>
        public static string PrisonFacilityFormCity => Get(nameof(PrisonFacilityFormCity));

        /// <summary>Domyślne stanowisko osoby kontaktowej.</summary>
        public static string PrisonFacilityFormContactTitlePlaceholder => Get(nameof(PrisonFacilityFormContactTitlePlaceholder));

        /// <summary>Domyślne stanowisko dyrektora.</summary>
        public static string PrisonFacilityFormDirectorTitlePlaceholder => Get(nameof(PrisonFacilityFormDirectorTitlePlaceholder));

        /// <summary>Opis duplikatu zakładu.</summary>
        public static string PrisonFacilityFormDuplicateSub => Get(nameof(PrisonFacilityFormDuplicateSub));

        /// <summary>Tytuł ostrzeżenia o duplikacie zakładu.</summary>
        public static string PrisonFacilityFormDuplicateTitle => Get(nameof(PrisonFacilityFormDuplicateTitle));

        /// <summary>Etykieta nazwy zakładu.</summary>
        public static string PrisonFacilityFormName => Get(nameof(PrisonFacilityFormName));

        /// <summary>Tekst zastępczy nazwy zakładu.</summary>
        public static string PrisonFacilityFormNamePlaceholder => Get(nameof(PrisonFacilityFormNamePlaceholder));

        /// <summary>Tekst zastępczy notatek zakładu.</summary>
        public static string PrisonFacilityFormNotesPlaceholder => Get(nameof(PrisonFacilityFormNotesPlaceholder));

        /// <summary>Etykieta e-maila sekretariatu.</summary>
        public static string PrisonFacilityFormOfficeEmail => Get(nameof(PrisonFacilityFormOfficeEmail));

        /// <summary>Etykieta telefonu sekretariatu.</summary>
        public static string PrisonFacilityFormOfficePhone => Get(nameof(PrisonFacilityFormOfficePhone));

        /// <summary>Etykieta imienia i nazwiska.</summary>
        public static string PrisonFacilityFormPersonName => Get(nameof(PrisonFacilityFormPersonName));

        /// <summary>Tekst zastępczy imienia i nazwiska.</summary>
        public static string PrisonFacilityFormPersonNamePlaceholder => Get(nameof(PrisonFacilityFormPersonNamePlaceholder));

        /// <summary>Etykieta kodu pocztowego.</summary>
        public static string PrisonFacilityFormPostalCode => Get(nameof(PrisonFacilityFormPostalCode));

        /// <summary>Nagłówek sekcji zakładu.</summary>
        public static string PrisonFacilityFormSection => Get(nameof(PrisonFacilityFormSection));

        /// <summary>Etykieta ulicy.</summary>
        public static string PrisonFacilityFormStreet => Get(nameof(PrisonFacilityFormStreet));

        /// <summary>Format podpisu zakładu (miejscowość, liczba głosicieli).</summary>
        public static string PrisonFacilityListSubFormat => Get(nameof(PrisonFacilityListSubFormat));

        /// <summary>Okruszek nowego zakładu.</summary>
        public static string PrisonFacilityNewCrumb => Get(nameof(PrisonFacilityNewCrumb));

        /// <summary>Brak adresu.</summary>
        public static string PrisonFacilityNoAddress => Get(nameof(PrisonFacilityNoAddress));

        /// <summary>Brak koordynatora.</summary>
        public static string PrisonFacilityNoCoordinator => Get(nameof(PrisonFacilityNoCoordinator));

        /// <summary>Brak notatek.</summary>
        public static string PrisonFacilityNoNotes => Get(nameof(PrisonFacilityNoNotes));

        /// <summary>Nagłówek karty notatek.</summary>
        public static string PrisonFacilityNotesCard => Get(nameof(PrisonFacilityNotesCard));

        /// <summary>Format telefonu sekretariatu.</summary>
        public static string PrisonFacilityOfficeFormat => Get(nameof(PrisonFacilityOfficeFormat));

        /// <summary>Etykieta stanowiska.</summary>
        public static string PrisonFacilityPersonTitleLabel => Get(nameof(PrisonFacilityPersonTitleLabel));

        /// <summary>Etykieta telefonu.</summary>
        public static string PrisonFacilityPhoneLabel => Get(nameof(PrisonFacilityPhoneLabel));

        /// <summary>Wskazówka zapisu zakładu.</summary>
        public static string PrisonFacilitySaveHint => Get(nameof(PrisonFacilitySaveHint));

        /// <summary>Format zakładki osadzonych.</summary>
        public static string PrisonFacilityTabInmatesFormat => Get(nameof(PrisonFacilityTabInmatesFormat));

        /// <summary>Format zakładki głosicieli.</summary>
        public static string PrisonFacilityTabPublishersFormat => Get(nameof(PrisonFacilityTabPublishersFormat));

        /// <summary>Status aktualizacji zakładu.</summary>
        public static string PrisonFacilityUpdated => Get(nameof(PrisonFacilityUpdated));

        /// <summary>Płeć: kobieta.</summary>
        public static string PrisonGenderFemale => Get(nameof(PrisonGenderFemale));

        /// <summary>Płeć: kobieta (skrót).</summary>
        public static string PrisonGenderFemaleShort => Get(nameof(PrisonGenderFemaleShort));

        /// <summary>Płeć: mężczyzna.</summary>
        public static string PrisonGenderMale => Get(nameof(PrisonGenderMale));

        /// <summary>Płeć: mężczyzna (skrót).</summary>
        public static string PrisonGenderMaleShort => Get(nameof(PrisonGenderMaleShort));

        /// <summary>Status dodania osadzonego.</summary>
        public static string PrisonInmateAdded => Get(nameof(PrisonInmateAdded));

        /// <summary>Etykieta usuwania osadzonego.</summary>
        public static string PrisonInmateDeleteConfirm => Get(nameof(PrisonInmateDeleteConfirm));

        /// <summary>Podpowiedź edycji osadzonego.</summary>
        public static string PrisonInmateEditTooltip => Get(nameof(PrisonInmateEditTooltip));

        /// <summary>Etykieta prowadzącego studium.</summary>
        public static string PrisonInmateFormConductor => Get(nameof(PrisonInmateFormConductor));

        /// <summary>Dopisek prowadzącego spoza zboru.</summary>
        public static string PrisonInmateFormConductorExternalSuffix => Get(nameof(PrisonInmateFormConductorExternalSuffix));

        /// <summary>Wskazówka prowadzącego.</summary>
        public static string PrisonInmateFormConductorHint => Get(nameof(PrisonInmateFormConductorHint));

        /// <summary>Etykieta imienia.</summary>
        public static string PrisonInmateFormFirstName => Get(nameof(PrisonInmateFormFirstName));

        /// <summary>Etykieta płci.</summary>
        public static string PrisonInmateFormGender => Get(nameof(PrisonInmateFormGender));

        /// <summary>Opcja braku prowadzącego.</summary>
        public static string PrisonInmateFormNoConductor => Get(nameof(PrisonInmateFormNoConductor));

        /// <summary>Nagłówek notatek.</summary>
        public static string PrisonInmateFormNotes => Get(nameof(PrisonInmateFormNotes));

        /// <summary>Wskazówka o prywatności.</summary>
        public static string PrisonInmateFormPrivacyHint => Get(nameof(PrisonInmateFormPrivacyHint));

        /// <summary>Etykieta stanu osoby.</summary>
        public static string PrisonInmateFormState => Get(nameof(PrisonInmateFormState));

        /// <summary>Etykieta daty zwolnienia.</summary>
        public static string PrisonInmateFormStateDateReleased => Get(nameof(PrisonInmateFormStateDateReleased));

        /// <summary>Etykieta daty przeniesienia.</summary>
        public static string PrisonInmateFormStateDateTransferred => Get(nameof(PrisonInmateFormStateDateTransferred));

        /// <summary>Wskazówka stanu.</summary>
        public static string PrisonInmateFormStateHint => Get(nameof(PrisonInmateFormStateHint));

        /// <summary>Etykieta statusu duchowego.</summary>
        public static string PrisonInmateFormStatus => Get(nameof(PrisonInmateFormStatus));

        /// <summary>Etykieta oddziału.</summary>
        public static string PrisonInmateFormWard => Get(nameof(PrisonInmateFormWard));

        /// <summary>Tekst zastępczy oddziału.</summary>
        public static string PrisonInmateFormWardPlaceholder => Get(nameof(PrisonInmateFormWardPlaceholder));

        /// <summary>Okruszek nowej osoby.</summary>
        public static string PrisonInmateNewCrumb => Get(nameof(PrisonInmateNewCrumb));

        /// <summary>Wskazówka zapisu osoby.</summary>
        public static string PrisonInmateSaveHint => Get(nameof(PrisonInmateSaveHint));

        /// <summary>Wskazówka zapisu osoby z datą.</summary>
        public static string PrisonInmateSaveHintDate => Get(nameof(PrisonInmateSaveHintDate));

        /// <summary>Nagłówek sekcji osoby.</summary>
        public static string PrisonInmateSectionPerson => Get(nameof(PrisonInmateSectionPerson));

        /// <summary>Nagłówek sekcji służby.</summary>
        public static string PrisonInmateSectionService => Get(nameof(PrisonInmateSectionService));

        /// <summary>Nagłówek sekcji stanu.</summary>
        public static string PrisonInmateSectionState => Get(nameof(PrisonInmateSectionState));

        /// <summary>Status aktualizacji osoby.</summary>
        public static string PrisonInmateUpdated => Get(nameof(PrisonInmateUpdated));

        /// <summary>Format liczby zainteresowanych.</summary>
        public static string PrisonInterestedCountFormat => Get(nameof(PrisonInterestedCountFormat));

        /// <summary>Krótki format liczby zainteresowanych.</summary>
        public static string PrisonInterestedShortFormat => Get(nameof(PrisonInterestedShortFormat));

        /// <summary>Format opisu funkcji służby w zakładach (tagi).</summary>
        public static string PrisonMinistryFeatureDescriptionFormat => Get(nameof(PrisonMinistryFeatureDescriptionFormat));

        /// <summary>Etykieta bieżącego miesiąca.</summary>
        public static string PrisonMonthCurrent => Get(nameof(PrisonMonthCurrent));

        /// <summary>Format statusu uzupełnienia miesiąca.</summary>
        public static string PrisonMonthFilledFormat => Get(nameof(PrisonMonthFilledFormat));

        /// <summary>Etykieta uzupełnienia z listy.</summary>
        public static string PrisonMonthFromList => Get(nameof(PrisonMonthFromList));

        /// <summary>Podpowiedź uzupełnienia z listy.</summary>
        public static string PrisonMonthFromListTooltip => Get(nameof(PrisonMonthFromListTooltip));

        /// <summary>Format alertu przepustek.</summary>
        public static string PrisonPermitAlertFormat => Get(nameof(PrisonPermitAlertFormat));

        /// <summary>Podpowiedź alertu przepustek.</summary>
        public static string PrisonPermitAlertTooltip => Get(nameof(PrisonPermitAlertTooltip));

        /// <summary>Format wygasłej przepustki (data).</summary>
        public static string PrisonPermitExpiredFormat => Get(nameof(PrisonPermitExpiredFormat));

        /// <summary>Format podpowiedzi wygasłej przepustki (dni).</summary>
        public static string PrisonPermitExpiredTooltipFormat => Get(nameof(PrisonPermitExpiredTooltipFormat));

        /// <summary>Format podpowiedzi wygasającej przepustki (dni).</summary>
        public static string PrisonPermitExpiringTooltipFormat => Get(nameof(PrisonPermitExpiringTooltipFormat));

        /// <summary>Brak przepustki.</summary>
        public static string PrisonPermitNone => Get(nameof(PrisonPermitNone));

        /// <summary>Podpowiedź braku przepustki.</summary>
        public static string PrisonPermitNoneTooltip => Get(nameof(PrisonPermitNoneTooltip));

        /// <summary>Format ważności przepustki (data).</summary>
        public static string PrisonPermitUntilFormat => Get(nameof(PrisonPermitUntilFormat));

        /// <summary>Podpowiedź ważnej przepustki.</summary>
        public static string PrisonPermitValidTooltip => Get(nameof(PrisonPermitValidTooltip));

        /// <summary>Status przydzielenia głosiciela.</summary>
        public static string PrisonPublisherAssigned => Get(nameof(PrisonPublisherAssigned));

        /// <summary>Format liczby głosicieli.</summary>
        public static string PrisonPublishersCountFormat => Get(nameof(PrisonPublishersCountFormat));

        /// <summary>Krótki format liczby głosicieli.</summary>
        public static string PrisonPublishersShortFormat => Get(nameof(PrisonPublishersShortFormat));

        /// <summary>Komunikat braku najnowszego wydania.</summary>
        public static string PrisonResourceFallbackUnavailable => Get(nameof(PrisonResourceFallbackUnavailable));

        /// <summary>Format pytania o nieaktualne wydanie (wydanie, zatwierdzone).</summary>
        public static string PrisonResourceNotLatestMessageFormat => Get(nameof(PrisonResourceNotLatestMessageFormat));

        /// <summary>Tytuł pytania o nieaktualne wydanie.</summary>
        public static string PrisonResourceNotLatestTitle => Get(nameof(PrisonResourceNotLatestTitle));

        /// <summary>Komunikat błędu otwarcia.</summary>
        public static string PrisonResourceOpenFailed => Get(nameof(PrisonResourceOpenFailed));

        /// <summary>Komunikat otwierania.</summary>
        public static string PrisonResourceOpenStarted => Get(nameof(PrisonResourceOpenStarted));

        /// <summary>Format komunikatu otwarcia wydania.</summary>
        public static string PrisonResourceOpenedLatestEditionFormat => Get(nameof(PrisonResourceOpenedLatestEditionFormat));

        /// <summary>Podpowiedź wiersza.</summary>
        public static string PrisonRowTooltip => Get(nameof(PrisonRowTooltip));

        /// <summary>Stan: w zakładzie.</summary>
        public static string PrisonStateInFacility => Get(nameof(PrisonStateInFacility));

        /// <summary>Stan: zwolniony.</summary>
        public static string PrisonStateReleased => Get(nameof(PrisonStateReleased));

        /// <summary>Stan: przeniesiony.</summary>
        public static string PrisonStateTransferred => Get(nameof(PrisonStateTransferred));

        /// <summary>Format wstępu statystyk (rok, zainteresowani, głosiciele, ochrzczeni).</summary>
        public static string PrisonStatisticsIntroFormat => Get(nameof(PrisonStatisticsIntroFormat));

        /// <summary>Status: ochrzczony.</summary>
        public static string PrisonStatusBaptized => Get(nameof(PrisonStatusBaptized));

        /// <summary>Status: zainteresowany.</summary>
        public static string PrisonStatusInterested => Get(nameof(PrisonStatusInterested));

        /// <summary>Status: głosiciel.</summary>
        public static string PrisonStatusPublisher => Get(nameof(PrisonStatusPublisher));

        /// <summary>Etykieta otwarcia najnowszego wydania.</summary>
        public static string PrisonUseLatestEditionButton => Get(nameof(PrisonUseLatestEditionButton));

        /// <summary>Etykieta przywilejów.</summary>
        public static string Privileges => Get(nameof(Privileges));

        /// <summary>Etykieta ochrony hasłem.</summary>
        public static string ProtectWithPasswordLabel => Get(nameof(ProtectWithPasswordLabel));

        /// <summary>Krótka etykieta ochrony hasłem.</summary>
        public static string ProtectWithPasswordShortLabel => Get(nameof(ProtectWithPasswordShortLabel));

        /// <summary>Opis banera usuniętego głosiciela.</summary>
        public static string PublisherDeletedBannerSub => Get(nameof(PublisherDeletedBannerSub));

        /// <summary>Tytuł banera usuniętego głosiciela.</summary>
        public static string PublisherDeletedBannerTitle => Get(nameof(PublisherDeletedBannerTitle));

        /// <summary>Etykieta otwarcia w dokumentach.</summary>
        public static string PublisherDocumentsOpenInDocuments => Get(nameof(PublisherDocumentsOpenInDocuments));

        /// <summary>Podpowiedź otwarcia w dokumentach.</summary>
        public static string PublisherDocumentsOpenInDocumentsTooltip => Get(nameof(PublisherDocumentsOpenInDocumentsTooltip));

        /// <summary>Wskazówka wyboru dokumentu.</summary>
        public static string PublisherDocumentsSelectHint => Get(nameof(PublisherDocumentsSelectHint));

        /// <summary>Format statusu dokumentów głosiciela (nazwa, liczba, słowo).</summary>
        public static string PublisherDocumentsStatusFormat => Get(nameof(PublisherDocumentsStatusFormat));

        /// <summary>Komunikat o istniejącym usuniętym głosicielu.</summary>
        public static string PublisherExistsDeletedMessage => Get(nameof(PublisherExistsDeletedMessage));

        /// <summary>Komunikat o istniejącym głosicielu.</summary>
        public static string PublisherExistsMessage => Get(nameof(PublisherExistsMessage));

        /// <summary>Opis banera nieaktywnego.</summary>
        public static string PublisherInactiveBannerSub => Get(nameof(PublisherInactiveBannerSub));

        /// <summary>Tytuł banera nieaktywnego.</summary>
        public static string PublisherInactiveBannerTitle => Get(nameof(PublisherInactiveBannerTitle));

        /// <summary>Akcja karty: uzupełnienie.</summary>
        public static string PublisherS21ActionFill => Get(nameof(PublisherS21ActionFill));

        /// <summary>Akcja karty: nowa karta.</summary>
        public static string PublisherS21ActionNewCard => Get(nameof(PublisherS21ActionNewCard));

        /// <summary>Akcja karty: przywrócenie.</summary>
        public static string PublisherS21ActionRestore => Get(nameof(PublisherS21ActionRestore));

        /// <summary>Akcja karty: bez zmian.</summary>
        public static string PublisherS21ActionUnchanged => Get(nameof(PublisherS21ActionUnchanged));

        /// <summary>Wskazówka kandydatów.</summary>
        public static string PublisherS21CandidatesHint => Get(nameof(PublisherS21CandidatesHint));

        /// <summary>Nagłówek kolumny karty.</summary>
        public static string PublisherS21ColumnCard => Get(nameof(PublisherS21ColumnCard));

        /// <summary>Nagłówek kolumny szczegółów.</summary>
        public static string PublisherS21ColumnDetails => Get(nameof(PublisherS21ColumnDetails));

        /// <summary>Nagłówek kolumny pliku.</summary>
        public static string PublisherS21ColumnFile => Get(nameof(PublisherS21ColumnFile));

        /// <summary>Nagłówek kolumny roku.</summary>
        public static string PublisherS21ColumnYear => Get(nameof(PublisherS21ColumnYear));

        /// <summary>Format dat (urodzenie, chrzest).</summary>
        public static string PublisherS21DatesFormat => Get(nameof(PublisherS21DatesFormat));

        /// <summary>Dopisek usuniętego głosiciela.</summary>
        public static string PublisherS21DeletedSuffix => Get(nameof(PublisherS21DeletedSuffix));

        /// <summary>Format szczegółów uzupełnienia (uzupełnione, zachowane).</summary>
        public static string PublisherS21DetailFillFormat => Get(nameof(PublisherS21DetailFillFormat));

        /// <summary>Format szczegółów nowej karty.</summary>
        public static string PublisherS21DetailNewCardFormat => Get(nameof(PublisherS21DetailNewCardFormat));

        /// <summary>Szczegóły: bez zmian.</summary>
        public static string PublisherS21DetailUnchanged => Get(nameof(PublisherS21DetailUnchanged));

        /// <summary>Format szczegółów utworzenia roku (rok, miesiące).</summary>
        public static string PublisherS21DetailYearCreatedFormat => Get(nameof(PublisherS21DetailYearCreatedFormat));

        /// <summary>Komunikat o kartach różnych osób.</summary>
        public static string PublisherS21DifferentPeopleMessage => Get(nameof(PublisherS21DifferentPeopleMessage));

        /// <summary>Format błędu powtórzonego roku.</summary>
        public static string PublisherS21DuplicateYearFormat => Get(nameof(PublisherS21DuplicateYearFormat));

        /// <summary>Format dokładnego dopasowania.</summary>
        public static string PublisherS21ExactMatchFormat => Get(nameof(PublisherS21ExactMatchFormat));

        /// <summary>Wskazówka plików S-21.</summary>
        public static string PublisherS21FilesHint => Get(nameof(PublisherS21FilesHint));

        /// <summary>Wstęp wyboru plików S-21.</summary>
        public static string PublisherS21FilesIntro => Get(nameof(PublisherS21FilesIntro));

        /// <summary>Format etykiety grupy (rok).</summary>
        public static string PublisherS21GroupLabelFormat => Get(nameof(PublisherS21GroupLabelFormat));

        /// <summary>Komunikat o nakładaniu identyfikatorów.</summary>
        public static string PublisherS21IdOverlapMessage => Get(nameof(PublisherS21IdOverlapMessage));

        /// <summary>Nagłówek dopasowania.</summary>
        public static string PublisherS21MatchHeader => Get(nameof(PublisherS21MatchHeader));

        /// <summary>Komunikat o braku identyfikatora.</summary>
        public static string PublisherS21MissingIdMessage => Get(nameof(PublisherS21MissingIdMessage));

        /// <summary>Opcja nowego głosiciela.</summary>
        public static string PublisherS21NewPublisherOption => Get(nameof(PublisherS21NewPublisherOption));

        /// <summary>Format wskazówki braku aktywnego roku.</summary>
        public static string PublisherS21NoActiveYearHintFormat => Get(nameof(PublisherS21NoActiveYearHintFormat));

        /// <summary>Komunikat braku dopasowania.</summary>
        public static string PublisherS21NoMatchMessage => Get(nameof(PublisherS21NoMatchMessage));

        /// <summary>Komunikat braku danych do importu.</summary>
        public static string PublisherS21NothingToImport => Get(nameof(PublisherS21NothingToImport));

        /// <summary>Etykieta osoby.</summary>
        public static string PublisherS21PersonLabel => Get(nameof(PublisherS21PersonLabel));

        /// <summary>Format wskazówki przywrócenia (rok).</summary>
        public static string PublisherS21ReactivateHintFormat => Get(nameof(PublisherS21ReactivateHintFormat));

        /// <summary>Podpowiedź usuwania pliku.</summary>
        public static string PublisherS21RemoveFileTooltip => Get(nameof(PublisherS21RemoveFileTooltip));

        /// <summary>Format wyniku dodania (nazwa).</summary>
        public static string PublisherS21ResultAddedFormat => Get(nameof(PublisherS21ResultAddedFormat));

        /// <summary>Etykieta uzupełnionych kart.</summary>
        public static string PublisherS21ResultFilledCards => Get(nameof(PublisherS21ResultFilledCards));

        /// <summary>Format uzupełnionych kart (liczba, lata).</summary>
        public static string PublisherS21ResultFilledCardsFormat => Get(nameof(PublisherS21ResultFilledCardsFormat));

        /// <summary>Format kart bez grupy.</summary>
        public static string PublisherS21ResultGroupNoneFormat => Get(nameof(PublisherS21ResultGroupNoneFormat));

        /// <summary>Komunikat jednej karty bez grupy.</summary>
        public static string PublisherS21ResultGroupNoneSingular => Get(nameof(PublisherS21ResultGroupNoneSingular));

        /// <summary>Etykieta nowych kart.</summary>
        public static string PublisherS21ResultNewCards => Get(nameof(PublisherS21ResultNewCards));

        /// <summary>Format nowych kart (liczba, lata).</summary>
        public static string PublisherS21ResultNewCardsFormat => Get(nameof(PublisherS21ResultNewCardsFormat));

        /// <summary>Brak uzupełnionych kart.</summary>
        public static string PublisherS21ResultNoFilledCards => Get(nameof(PublisherS21ResultNoFilledCards));

        /// <summary>Brak nowych kart.</summary>
        public static string PublisherS21ResultNoNewCards => Get(nameof(PublisherS21ResultNoNewCards));

        /// <summary>Etykieta głosiciela w wyniku.</summary>
        public static string PublisherS21ResultPublisherLabel => Get(nameof(PublisherS21ResultPublisherLabel));

        /// <summary>Etykieta kart bez zmian.</summary>
        public static string PublisherS21ResultUnchangedCards => Get(nameof(PublisherS21ResultUnchangedCards));

        /// <summary>Format kart bez zmian (liczba, lata).</summary>
        public static string PublisherS21ResultUnchangedCardsFormat => Get(nameof(PublisherS21ResultUnchangedCardsFormat));

        /// <summary>Format wyniku aktualizacji (nazwa).</summary>
        public static string PublisherS21ResultUpdatedFormat => Get(nameof(PublisherS21ResultUpdatedFormat));

        /// <summary>Format opcji tej samej osoby (nazwa).</summary>
        public static string PublisherS21SamePersonFormat => Get(nameof(PublisherS21SamePersonFormat));

        /// <summary>Komunikat braku wybranych plików.</summary>
        public static string PublisherS21SelectionEmptyMessage => Get(nameof(PublisherS21SelectionEmptyMessage));

        /// <summary>Format liczby dalszych plików.</summary>
        public static string PublisherS21SelectionMoreFormat => Get(nameof(PublisherS21SelectionMoreFormat));

        /// <summary>Komunikat kilku dopasowań.</summary>
        public static string PublisherS21SeveralMatchesMessage => Get(nameof(PublisherS21SeveralMatchesMessage));

        /// <summary>Tytuł kroku wyboru plików.</summary>
        public static string PublisherS21StepFilesTitle => Get(nameof(PublisherS21StepFilesTitle));

        /// <summary>Tytuł kroku przeglądu.</summary>
        public static string PublisherS21StepReviewTitle => Get(nameof(PublisherS21StepReviewTitle));

        /// <summary>Etykieta zaktualizowanych głosicieli.</summary>
        public static string PublisherUpdatesLabel => Get(nameof(PublisherUpdatesLabel));

        /// <summary>Słowo „głosicieli”.</summary>
        public static string PublisherWordPlural => Get(nameof(PublisherWordPlural));

        /// <summary>Słowo „głosiciel”.</summary>
        public static string PublisherWordSingular => Get(nameof(PublisherWordSingular));

        /// <summary>Nagłówek głosicieli.</summary>
        public static string Publishers => Get(nameof(Publishers));

        /// <summary>Format liczby głosicieli.</summary>
        public static string PublishersCountFormat => Get(nameof(PublishersCountFormat));

        /// <summary>Format liczby głosicieli z błędami (liczba, błędy, źródła, dalsze).</summary>
        public static string PublishersCountWithErrorsFormat => Get(nameof(PublishersCountWithErrorsFormat));

        /// <summary>Etykieta przycisku odczytu.</summary>
        public static string ReadAction => Get(nameof(ReadAction));

        /// <summary>Oznaczenie gotowości.</summary>
        public static string ReadyBadge => Get(nameof(ReadyBadge));

        /// <summary>Nagłówek pionierów stałych.</summary>
        public static string RegularPioneers => Get(nameof(RegularPioneers));

        /// <summary>Etykieta pionierów stałych (skrót).</summary>
        public static string RegularPioneersAbbrevLabel => Get(nameof(RegularPioneersAbbrevLabel));

        /// <summary>Etykieta przypomnienia później.</summary>
        public static string RemindLaterAction => Get(nameof(RemindLaterAction));

        /// <summary>Etykieta potwierdzenia usunięcia.</summary>
        public static string RemovalConfirm => Get(nameof(RemovalConfirm));

        /// <summary>Format okresu liczenia (miesiąc).</summary>
        public static string RemovalCountedUntilFormat => Get(nameof(RemovalCountedUntilFormat));

        /// <summary>Etykieta daty usunięcia.</summary>
        public static string RemovalDateLabel => Get(nameof(RemovalDateLabel));

        /// <summary>Tytuł edycji usunięcia.</summary>
        public static string RemovalDialogEditTitle => Get(nameof(RemovalDialogEditTitle));

        /// <summary>Format wstępu usunięcia (nazwa).</summary>
        public static string RemovalIntroPersonFormat => Get(nameof(RemovalIntroPersonFormat));

        /// <summary>Format wstępu usunięcia (nazwa, rok).</summary>
        public static string RemovalIntroYearFormat => Get(nameof(RemovalIntroYearFormat));

        /// <summary>Wskazówka powiązań.</summary>
        public static string RemovalLinksHint => Get(nameof(RemovalLinksHint));

        /// <summary>Wskazówka miesiąca usunięcia.</summary>
        public static string RemovalMonthHint => Get(nameof(RemovalMonthHint));

        /// <summary>Etykieta miesiąca usunięcia.</summary>
        public static string RemovalMonthLabel => Get(nameof(RemovalMonthLabel));

        /// <summary>Format opcji bez miesiąca (rok).</summary>
        public static string RemovalMonthNoneFormat => Get(nameof(RemovalMonthNoneFormat));

        /// <summary>Wskazówka braku miesiąca.</summary>
        public static string RemovalMonthNoneHint => Get(nameof(RemovalMonthNoneHint));

        /// <summary>Format braku liczenia (rok).</summary>
        public static string RemovalNotCountedFormat => Get(nameof(RemovalNotCountedFormat));

        /// <summary>Etykieta dodania do osób usuniętych ze zboru.</summary>
        public static string RemovalToOutsiders => Get(nameof(RemovalToOutsiders));

        /// <summary>Wskazówka dodania do wykazu.</summary>
        public static string RemovalToOutsidersHint => Get(nameof(RemovalToOutsidersHint));

        /// <summary>Podpowiedź usuwania pioniera pomocniczego.</summary>
        public static string RemoveAuxiliaryPioneerTooltip => Get(nameof(RemoveAuxiliaryPioneerTooltip));

        /// <summary>Etykieta usuwania e-maila.</summary>
        public static string RemoveEmail => Get(nameof(RemoveEmail));

        /// <summary>Podpowiedź usuwania z listy.</summary>
        public static string RemoveFromListTooltip => Get(nameof(RemoveFromListTooltip));

        /// <summary>Podpowiedź usuwania z wyboru.</summary>
        public static string RemoveFromSelectionTooltip => Get(nameof(RemoveFromSelectionTooltip));

        /// <summary>Etykieta usuwania numeru.</summary>
        public static string RemovePhoneNumber => Get(nameof(RemovePhoneNumber));

        /// <summary>Słowo „zastąpią”.</summary>
        public static string ReplacesWord => Get(nameof(ReplacesWord));

        /// <summary>Etykieta sprawozdań.</summary>
        public static string ReportsLabel => Get(nameof(ReportsLabel));

        /// <summary>Etykieta wymaganej daty urodzenia.</summary>
        public static string RequiredBirthDateFieldLabel => Get(nameof(RequiredBirthDateFieldLabel));

        /// <summary>Etykieta wymaganego imienia i nazwiska.</summary>
        public static string RequiredFullNameFieldLabel => Get(nameof(RequiredFullNameFieldLabel));

        /// <summary>Etykieta przywracania.</summary>
        public static string RestoreButtonLabel => Get(nameof(RestoreButtonLabel));

        /// <summary>Nazwa automatyzacji przywracania.</summary>
        public static string RestorePublisher => Get(nameof(RestorePublisher));

        /// <summary>Format statusu przywrócenia.</summary>
        public static string RestoredStatusFormat => Get(nameof(RestoredStatusFormat));

        /// <summary>Nagłówek kolumny wyniku.</summary>
        public static string Result => Get(nameof(Result));

        /// <summary>Opcja powrotu jako aktywny.</summary>
        public static string ReturnAsActive => Get(nameof(ReturnAsActive));

        /// <summary>Opcja powrotu jako nieaktywny.</summary>
        public static string ReturnAsInactive => Get(nameof(ReturnAsInactive));

        /// <summary>Etykieta sposobu powrotu.</summary>
        public static string ReturnAsLabel => Get(nameof(ReturnAsLabel));

        /// <summary>Etykieta potwierdzenia powrotu.</summary>
        public static string ReturnConfirm => Get(nameof(ReturnConfirm));

        /// <summary>Etykieta daty powrotu.</summary>
        public static string ReturnDateLabel => Get(nameof(ReturnDateLabel));

        /// <summary>Komunikat zbyt wczesnej daty.</summary>
        public static string ReturnDateTooEarly => Get(nameof(ReturnDateTooEarly));

        /// <summary>Format wstępu powrotu (nazwa).</summary>
        public static string ReturnDialogIntroFormat => Get(nameof(ReturnDialogIntroFormat));

        /// <summary>Tytuł okna powrotu.</summary>
        public static string ReturnDialogTitle => Get(nameof(ReturnDialogTitle));

        /// <summary>Etykieta pierwszego miesiąca.</summary>
        public static string ReturnFirstMonthLabel => Get(nameof(ReturnFirstMonthLabel));

        /// <summary>Etykieta grupy.</summary>
        public static string ReturnGroupLabel => Get(nameof(ReturnGroupLabel));

        /// <summary>Informacja o powrocie.</summary>
        public static string ReturnInfo => Get(nameof(ReturnInfo));

        /// <summary>Etykieta pokazania hasła.</summary>
        public static string RevealPasswordLabel => Get(nameof(RevealPasswordLabel));

        /// <summary>Rola pomocnika (biernik).</summary>
        public static string RoleAssistantAccusative => Get(nameof(RoleAssistantAccusative));

        /// <summary>Rola nadzorcy (biernik).</summary>
        public static string RoleOverseerAccusative => Get(nameof(RoleOverseerAccusative));

        /// <summary>Format statusu zmiany roli.</summary>
        public static string RoleUpdatedFormat => Get(nameof(RoleUpdatedFormat));

        /// <summary>Etykieta grupy głównej.</summary>
        public static string RootGroupLabel => Get(nameof(RootGroupLabel));

        /// <summary>Etykieta liczby wierszy.</summary>
        public static string RowsCountLabel => Get(nameof(RowsCountLabel));

        /// <summary>Nagłówek danych S-21.</summary>
        public static string S21Data => Get(nameof(S21Data));

        /// <summary>Wskazówka odczytu z PDF.</summary>
        public static string S21DataReadFromPdfHint => Get(nameof(S21DataReadFromPdfHint));

        /// <summary>Tytuł błędu eksportu S-21.</summary>
        public static string S21ExportFailureTitle => Get(nameof(S21ExportFailureTitle));

        /// <summary>Notka o utworzeniu S-21.</summary>
        public static string S21ExportGeneratedNote => Get(nameof(S21ExportGeneratedNote));

        /// <summary>Komunikat udanego eksportu S-21.</summary>
        public static string S21ExportSuccess => Get(nameof(S21ExportSuccess));

        /// <summary>Pierwsza część wstępu eksportu S-21.</summary>
        public static string S21ExportYearIntroPart1 => Get(nameof(S21ExportYearIntroPart1));

        /// <summary>Druga część wstępu eksportu S-21.</summary>
        public static string S21ExportYearIntroPart2 => Get(nameof(S21ExportYearIntroPart2));

        /// <summary>Status zapisu S-21.</summary>
        public static string S21SaveStatus => Get(nameof(S21SaveStatus));

        /// <summary>Etykieta zapisu.</summary>
        public static string Save => Get(nameof(Save));

        /// <summary>Format błędu zapisu kontaktu.</summary>
        public static string SaveContactErrorFormat => Get(nameof(SaveContactErrorFormat));

        /// <summary>Etykieta zapisanych pól kontaktowych.</summary>
        public static string SavedContactFieldsLabel => Get(nameof(SavedContactFieldsLabel));

        /// <summary>Etykieta zapisanych pól.</summary>
        public static string SavedFieldsLabel => Get(nameof(SavedFieldsLabel));

        /// <summary>Etykieta zapisanych sprawozdań.</summary>
        public static string SavedReportsLabel => Get(nameof(SavedReportsLabel));

        /// <summary>Komunikat zapisu kontaktów.</summary>
        public static string SavingContactsProgress => Get(nameof(SavingContactsProgress));

        /// <summary>Tekst zastępczy wyszukiwania.</summary>
        public static string SearchPlaceholder => Get(nameof(SearchPlaceholder));

        /// <summary>Tekst zastępczy wyszukiwania głosiciela.</summary>
        public static string SearchPublisherPlaceholder => Get(nameof(SearchPublisherPlaceholder));

        /// <summary>Tekst zastępczy wyszukiwania nazwiska.</summary>
        public static string SearchSurnamePlaceholder => Get(nameof(SearchSurnamePlaceholder));

        /// <summary>Tekst zastępczy wyboru grupy.</summary>
        public static string SelectGroupPlaceholder => Get(nameof(SelectGroupPlaceholder));

        /// <summary>Tekst zastępczy wyboru miesiąca.</summary>
        public static string SelectMonthPlaceholder => Get(nameof(SelectMonthPlaceholder));

        /// <summary>Wskazówka wyboru wiersza.</summary>
        public static string SelectPublisherRowHint => Get(nameof(SelectPublisherRowHint));

        /// <summary>Nagłówek wybranych pionierów.</summary>
        public static string SelectedAuxiliaryPioneersLabel => Get(nameof(SelectedAuxiliaryPioneersLabel));

        /// <summary>Etykieta grupy służby.</summary>
        public static string ServiceGroupFieldLabel => Get(nameof(ServiceGroupFieldLabel));

        /// <summary>Tytuł raportu grup służby.</summary>
        public static string ServiceGroups => Get(nameof(ServiceGroups));

        /// <summary>Opis raportu grup służby.</summary>
        public static string ServiceGroupsDescription => Get(nameof(ServiceGroupsDescription));

        /// <summary>Wskazówka raportu grup.</summary>
        public static string ServiceGroupsHint => Get(nameof(ServiceGroupsHint));

        /// <summary>Format błędu wczytywania grup.</summary>
        public static string ServiceGroupsLoadErrorFormat => Get(nameof(ServiceGroupsLoadErrorFormat));

        /// <summary>Komunikat braku grup.</summary>
        public static string ServiceGroupsNoGroups => Get(nameof(ServiceGroupsNoGroups));

        /// <summary>Komunikat pustej grupy.</summary>
        public static string ServiceGroupsNoMembers => Get(nameof(ServiceGroupsNoMembers));

        /// <summary>Podpowiedź stronicowania grup.</summary>
        public static string ServiceGroupsPagingTooltip => Get(nameof(ServiceGroupsPagingTooltip));

        /// <summary>Format statusu grup.</summary>
        public static string ServiceGroupsStatusFormat => Get(nameof(ServiceGroupsStatusFormat));

        /// <summary>Tytuł strony sprawozdań.</summary>
        public static string ServiceReports => Get(nameof(ServiceReports));

        /// <summary>Opis strony sprawozdań.</summary>
        public static string ServiceReportsDescription => Get(nameof(ServiceReportsDescription));

        /// <summary>Nagłówek początku służby i uwag.</summary>
        public static string ServiceStartAndAnnualRemarks => Get(nameof(ServiceStartAndAnnualRemarks));

        /// <summary>Format informacji o istniejącym roku.</summary>
        public static string ServiceYearAlreadyExistsFormat => Get(nameof(ServiceYearAlreadyExistsFormat));

        /// <summary>Format nagłówka danych roku.</summary>
        public static string ServiceYearDataSectionFormat => Get(nameof(ServiceYearDataSectionFormat));

        /// <summary>Etykieta roku służbowego.</summary>
        public static string ServiceYearFieldLabel => Get(nameof(ServiceYearFieldLabel));

        /// <summary>Przykład roku służbowego.</summary>
        public static string ServiceYearPlaceholderExample => Get(nameof(ServiceYearPlaceholderExample));

        /// <summary>Format zakresu roku (rok początkowy, końcowy).</summary>
        public static string ServiceYearRangeHintFormat => Get(nameof(ServiceYearRangeHintFormat));

        /// <summary>Wskazówka legendy arkusza.</summary>
        public static string SheetLegendHint => Get(nameof(SheetLegendHint));

        /// <summary>Etykieta wierszy arkusza.</summary>
        public static string SheetRowsLabel => Get(nameof(SheetRowsLabel));

        /// <summary>Podpowiedź pominięcia folderu.</summary>
        public static string SkipFolderTooltip => Get(nameof(SkipFolderTooltip));

        /// <summary>Etykieta pominięcia wersji.</summary>
        public static string SkipVersionAction => Get(nameof(SkipVersionAction));

        /// <summary>Etykieta pominiętych.</summary>
        public static string SkippedLabel => Get(nameof(SkippedLabel));

        /// <summary>Etykieta pominiętych wierszy.</summary>
        public static string SkippedRowsLabel => Get(nameof(SkippedRowsLabel));

        /// <summary>Tytuł usunięcia głosiciela.</summary>
        public static string SoftDeleteConfirmTitle => Get(nameof(SoftDeleteConfirmTitle));

        /// <summary>Wskazówka usuwania.</summary>
        public static string SoftDeleteHint => Get(nameof(SoftDeleteHint));

        /// <summary>Opis braku liczenia sprawozdań.</summary>
        public static string SoftDeleteReportingNotCounted => Get(nameof(SoftDeleteReportingNotCounted));

        /// <summary>Format liczenia do miesiąca.</summary>
        public static string SoftDeleteReportingUntilThisMonthFormat => Get(nameof(SoftDeleteReportingUntilThisMonthFormat));

        /// <summary>Format statusu usunięcia (nazwa, okres, dopisek).</summary>
        public static string SoftDeleteStatusFormat => Get(nameof(SoftDeleteStatusFormat));

        /// <summary>Etykieta podziału według starszych.</summary>
        public static string SplitByResponsibleLabel => Get(nameof(SplitByResponsibleLabel));

        /// <summary>Etykieta kroku pliku.</summary>
        public static string StepLabelFile => Get(nameof(StepLabelFile));

        /// <summary>Etykieta kroku przeglądu.</summary>
        public static string StepLabelReview => Get(nameof(StepLabelReview));

        /// <summary>Etykieta kroku podsumowania.</summary>
        public static string StepLabelSummary => Get(nameof(StepLabelSummary));

        /// <summary>Format zakładki dokumentów.</summary>
        public static string TabDocumentsCountFormat => Get(nameof(TabDocumentsCountFormat));

        /// <summary>Nagłówek zakładki danych osobowych.</summary>
        public static string TabPersonalData => Get(nameof(TabPersonalData));

        /// <summary>Tytuł strony sprawozdań.</summary>
        public static string TabServiceReport => Get(nameof(TabServiceReport));

        /// <summary>Etykieta liczby do zapisania.</summary>
        public static string ToWriteCountLabel => Get(nameof(ToWriteCountLabel));

        /// <summary>Etykieta liczby głosicieli.</summary>
        public static string TotalPublishersLabel => Get(nameof(TotalPublishersLabel));

        /// <summary>Etykieta potwierdzenia pełnego usunięcia.</summary>
        public static string TotalResetConfirmationConfirm => Get(nameof(TotalResetConfirmationConfirm));

        /// <summary>Format ostrzeżenia o usunięciu wpisów (liczba).</summary>
        public static string TotalResetConfirmationMessage => Get(nameof(TotalResetConfirmationMessage));

        /// <summary>Komunikat bez wpisów innych grup.</summary>
        public static string TotalResetConfirmationNoOthersEntryMessage => Get(nameof(TotalResetConfirmationNoOthersEntryMessage));

        /// <summary>Tytuł pełnego usunięcia.</summary>
        public static string TotalResetConfirmationTitle => Get(nameof(TotalResetConfirmationTitle));

        /// <summary>Dopisek statusu pełnego usunięcia.</summary>
        public static string TotalResetStatusTrailer => Get(nameof(TotalResetStatusTrailer));

        /// <summary>Etykieta przeniesienia.</summary>
        public static string TransferButton => Get(nameof(TransferButton));

        /// <summary>Podpowiedź przeniesienia.</summary>
        public static string TransferButtonTooltip => Get(nameof(TransferButtonTooltip));

        /// <summary>Etykieta potwierdzenia przeniesienia.</summary>
        public static string TransferConfirm => Get(nameof(TransferConfirm));

        /// <summary>Etykieta daty przeniesienia.</summary>
        public static string TransferDateLabel => Get(nameof(TransferDateLabel));

        /// <summary>Etykieta zboru docelowego.</summary>
        public static string TransferDestinationLabel => Get(nameof(TransferDestinationLabel));

        /// <summary>Tekst zastępczy zboru docelowego.</summary>
        public static string TransferDestinationPlaceholder => Get(nameof(TransferDestinationPlaceholder));

        /// <summary>Tytuł edycji przeniesienia.</summary>
        public static string TransferDialogEditTitle => Get(nameof(TransferDialogEditTitle));

        /// <summary>Format wstępu przeniesienia.</summary>
        public static string TransferDialogIntroFormat => Get(nameof(TransferDialogIntroFormat));

        /// <summary>Tytuł przeniesienia.</summary>
        public static string TransferDialogTitle => Get(nameof(TransferDialogTitle));

        /// <summary>Wskazówka wysłania dokumentów.</summary>
        public static string TransferDocumentsSentHint => Get(nameof(TransferDocumentsSentHint));

        /// <summary>Etykieta daty wysłania dokumentów.</summary>
        public static string TransferDocumentsSentLabel => Get(nameof(TransferDocumentsSentLabel));

        /// <summary>Wskazówka ostatniego miesiąca.</summary>
        public static string TransferLastMonthHint => Get(nameof(TransferLastMonthHint));

        /// <summary>Etykieta ostatniego miesiąca.</summary>
        public static string TransferLastMonthLabel => Get(nameof(TransferLastMonthLabel));

        /// <summary>Format ostrzeżenia o późniejszych wpisach.</summary>
        public static string TransferLaterEntriesFormat => Get(nameof(TransferLaterEntriesFormat));

        /// <summary>Format powiązania pomocnika (grupa, rok).</summary>
        public static string TransferLinkAssistantFormat => Get(nameof(TransferLinkAssistantFormat));

        /// <summary>Format powiązania opieki grupy nad osobą nieaktywną (grupa, rok).</summary>
        public static string TransferLinkCareFormat => Get(nameof(TransferLinkCareFormat));

        /// <summary>Format powiązania wykazu usuniętych (osoba, rok).</summary>
        public static string TransferLinkOutsiderFormat => Get(nameof(TransferLinkOutsiderFormat));

        /// <summary>Format powiązania nadzorcy (grupa, rok).</summary>
        public static string TransferLinkOverseerFormat => Get(nameof(TransferLinkOverseerFormat));

        /// <summary>Format powiązania zakładu karnego.</summary>
        public static string TransferLinkPrisonFormat => Get(nameof(TransferLinkPrisonFormat));

        /// <summary>Nagłówek powiązań.</summary>
        public static string TransferLinksTitle => Get(nameof(TransferLinksTitle));

        /// <summary>Wskazówka zablokowanych pól.</summary>
        public static string TransferLockedHint => Get(nameof(TransferLockedHint));

        /// <summary>Etykieta notatek przeniesienia.</summary>
        public static string TransferNotesLabel => Get(nameof(TransferNotesLabel));

        /// <summary>Tytuł odmowy przeniesienia.</summary>
        public static string TransferRefusalTitle => Get(nameof(TransferRefusalTitle));

        /// <summary>Etykieta sekretarza.</summary>
        public static string TransferSecretaryLabel => Get(nameof(TransferSecretaryLabel));

        /// <summary>Tekst zastępczy sekretarza.</summary>
        public static string TransferSecretaryPlaceholder => Get(nameof(TransferSecretaryPlaceholder));

        /// <summary>Etykieta dodania dokumentu.</summary>
        public static string TransferredAddDocument => Get(nameof(TransferredAddDocument));

        /// <summary>Nagłówek sekcji kontaktu.</summary>
        public static string TransferredContactSection => Get(nameof(TransferredContactSection));

        /// <summary>Etykieta trwałego usunięcia.</summary>
        public static string TransferredDelete => Get(nameof(TransferredDelete));

        /// <summary>Format pytania o trwałe usunięcie.</summary>
        public static string TransferredDeleteConfirmText => Get(nameof(TransferredDeleteConfirmText));

        /// <summary>Format statusu trwałego usunięcia.</summary>
        public static string TransferredDeleteDoneFormat => Get(nameof(TransferredDeleteDoneFormat));

        /// <summary>Tytuł trwałego usunięcia.</summary>
        public static string TransferredDeleteTitle => Get(nameof(TransferredDeleteTitle));

        /// <summary>Etykieta dokumentów.</summary>
        public static string TransferredDocumentsLabel => Get(nameof(TransferredDocumentsLabel));

        /// <summary>Podpowiedź edycji przeniesienia.</summary>
        public static string TransferredEditTooltip => Get(nameof(TransferredEditTooltip));

        /// <summary>Nagłówek kontaktu awaryjnego.</summary>
        public static string TransferredEmergencySection => Get(nameof(TransferredEmergencySection));

        /// <summary>Wskazówka pustej listy.</summary>
        public static string TransferredEmptyHint => Get(nameof(TransferredEmptyHint));

        /// <summary>Tytuł pustej listy.</summary>
        public static string TransferredEmptyTitle => Get(nameof(TransferredEmptyTitle));

        /// <summary>Etykieta eksportu S-21.</summary>
        public static string TransferredExportS21 => Get(nameof(TransferredExportS21));

        /// <summary>Format opcji roku eksportu.</summary>
        public static string TransferredExportYearFormat => Get(nameof(TransferredExportYearFormat));

        /// <summary>Etykieta imienia i nazwiska.</summary>
        public static string TransferredFieldName => Get(nameof(TransferredFieldName));

        /// <summary>Oznaczenie zachowanego wpisu.</summary>
        public static string TransferredKeptEntry => Get(nameof(TransferredKeptEntry));

        /// <summary>Komunikat braku kart.</summary>
        public static string TransferredNoCards => Get(nameof(TransferredNoCards));

        /// <summary>Komunikat braku wyboru.</summary>
        public static string TransferredNoSelection => Get(nameof(TransferredNoSelection));

        /// <summary>Brak sprawozdania.</summary>
        public static string TransferredNotSubmitted => Get(nameof(TransferredNotSubmitted));

        /// <summary>Format podtytułu (wszyscy, do wysłania).</summary>
        public static string TransferredPageSubtitleFormat => Get(nameof(TransferredPageSubtitleFormat));

        /// <summary>Tytuł strony przeniesionych.</summary>
        public static string TransferredPageTitle => Get(nameof(TransferredPageTitle));

        /// <summary>Nagłówek sekcji osoby.</summary>
        public static string TransferredPersonSection => Get(nameof(TransferredPersonSection));

        /// <summary>Oznaczenie nieaktywnego.</summary>
        public static string TransferredPillInactive => Get(nameof(TransferredPillInactive));

        /// <summary>Format daty wysłania.</summary>
        public static string TransferredPillSentFormat => Get(nameof(TransferredPillSentFormat));

        /// <summary>Oznaczenie do wysłania.</summary>
        public static string TransferredPillToSend => Get(nameof(TransferredPillToSend));

        /// <summary>Format wskazówki tylko do odczytu.</summary>
        public static string TransferredReadOnlyHintFormat => Get(nameof(TransferredReadOnlyHintFormat));

        /// <summary>Etykieta powrotu do zboru.</summary>
        public static string TransferredReturn => Get(nameof(TransferredReturn));

        /// <summary>Format statusu powrotu.</summary>
        public static string TransferredReturnDoneFormat => Get(nameof(TransferredReturnDoneFormat));

        /// <summary>Tekst zastępczy wyszukiwania.</summary>
        public static string TransferredSearchPlaceholder => Get(nameof(TransferredSearchPlaceholder));

        /// <summary>Format statusu przeniesienia (liczba lub imię i nazwisko).</summary>
        public static string TransferredStatusFormat => Get(nameof(TransferredStatusFormat));

        /// <summary>Nagłówek zakładki danych.</summary>
        public static string TransferredTabPersonal => Get(nameof(TransferredTabPersonal));

        /// <summary>Nagłówek zakładki sprawozdań.</summary>
        public static string TransferredTabReports => Get(nameof(TransferredTabReports));

        /// <summary>Etykieta cofnięcia przeniesienia.</summary>
        public static string TransferredUndo => Get(nameof(TransferredUndo));

        /// <summary>Format pytania o cofnięcie.</summary>
        public static string TransferredUndoConfirmText => Get(nameof(TransferredUndoConfirmText));

        /// <summary>Format statusu cofnięcia.</summary>
        public static string TransferredUndoDoneFormat => Get(nameof(TransferredUndoDoneFormat));

        /// <summary>Komunikat wygaśnięcia cofnięcia.</summary>
        public static string TransferredUndoExpired => Get(nameof(TransferredUndoExpired));

        /// <summary>Tytuł wygaśnięcia cofnięcia.</summary>
        public static string TransferredUndoExpiredTitle => Get(nameof(TransferredUndoExpiredTitle));

        /// <summary>Tytuł cofnięcia.</summary>
        public static string TransferredUndoTitle => Get(nameof(TransferredUndoTitle));

        /// <summary>Etykieta roku.</summary>
        public static string TransferredYearLabel => Get(nameof(TransferredYearLabel));

        /// <summary>Format pytania o trwałe usunięcie dokumentu.</summary>
        public static string TrashDeleteForeverBody => Get(nameof(TrashDeleteForeverBody));

        /// <summary>Tytuł trwałego usunięcia dokumentu.</summary>
        public static string TrashDeleteForeverTitle => Get(nameof(TrashDeleteForeverTitle));

        /// <summary>Format prośby o wpisanie tekstu.</summary>
        public static string TypeToConfirmFormat => Get(nameof(TypeToConfirmFormat));

        /// <summary>Etykieta bez zmian.</summary>
        public static string UnchangedLabel => Get(nameof(UnchangedLabel));

        /// <summary>Etykieta nierozstrzygniętych.</summary>
        public static string UnresolvedLabel => Get(nameof(UnresolvedLabel));

        /// <summary>Wskazówka nierozstrzygniętych wierszy.</summary>
        public static string UnresolvedRowsBlockHint => Get(nameof(UnresolvedRowsBlockHint));

        /// <summary>Etykieta zaktualizowanych.</summary>
        public static string UpdatedPublishersLabel => Get(nameof(UpdatedPublishersLabel));

        /// <summary>Podpowiedź dni urlopu.</summary>
        public static string VacationDaysTooltip => Get(nameof(VacationDaysTooltip));

        /// <summary>Etykieta daty obowiązywania.</summary>
        public static string ValidFromFieldLabel => Get(nameof(ValidFromFieldLabel));

        /// <summary>Komunikat błędnego roku.</summary>
        public static string ValidServiceYearError => Get(nameof(ValidServiceYearError));

        /// <summary>Format porównania.</summary>
        public static string VersusFormat => Get(nameof(VersusFormat));

        /// <summary>Etykieta wstecz.</summary>
        public static string WizardBack => Get(nameof(WizardBack));

        /// <summary>Etykieta dalej.</summary>
        public static string WizardNext => Get(nameof(WizardNext));

        /// <summary>Format liczby błędów zapisu.</summary>
        public static string WriteErrorsCountFormat => Get(nameof(WriteErrorsCountFormat));

        /// <summary>Etykieta błędów zapisu.</summary>
        public static string WriteErrorsLabel => Get(nameof(WriteErrorsLabel));

        /// <summary>Etykieta utworzenia następnego roku.</summary>
        public static string YearAlreadyExistsCreateNext => Get(nameof(YearAlreadyExistsCreateNext));

        /// <summary>Etykieta otwarcia roku.</summary>
        public static string YearAlreadyExistsOpenYear => Get(nameof(YearAlreadyExistsOpenYear));

        /// <summary>Format pytania o istniejący rok (rok, liczba, słowo).</summary>
        public static string YearAlreadyExistsPromptMessage(int year, int publisherCount, string publisherWord) =>
            string.Format(CultureInfo.CurrentCulture, Get(nameof(YearAlreadyExistsPromptMessage)), year, publisherCount, publisherWord);

        /// <summary>Tytuł pytania o istniejący rok.</summary>
        public static string YearAlreadyExistsPromptTitle => Get(nameof(YearAlreadyExistsPromptTitle));

        /// <summary>Format statusu istniejącego roku (rok, liczba, słowo).</summary>
        public static string YearAlreadyExistsStatus(int year, int publisherCount, string publisherWord) =>
            string.Format(CultureInfo.CurrentCulture, Get(nameof(YearAlreadyExistsStatus)), year, publisherCount, publisherWord);

        /// <summary>Etykieta anulowania.</summary>
        public static string YearCreateCancel => Get(nameof(YearCreateCancel));

        /// <summary>Format statusu utworzenia roku (rok).</summary>
        public static string YearCreatedStatus(int year) =>
            string.Format(CultureInfo.CurrentCulture, Get(nameof(YearCreatedStatus)), year);

        /// <summary>Ostrzeżenie o nierozpoznanym okresie.</summary>
        public static string YearMonthNotDetectedWarning => Get(nameof(YearMonthNotDetectedWarning));

        /// <summary>Format błędu wczytywania roku.</summary>
        public static string YearReloadErrorFormat => Get(nameof(YearReloadErrorFormat));

        /// <summary>Etykieta „Tak”.</summary>
        public static string YesAction => Get(nameof(YesAction));
    }
}

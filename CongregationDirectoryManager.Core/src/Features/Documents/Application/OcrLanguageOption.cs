using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CongregationDirectoryManager.Core.Features.Documents.Domain;
using CongregationDirectoryManager.Core.Localization;
using CongregationDirectoryManager.Core.Shared;
using Strings = CongregationDirectoryManager.Core.Localization.Strings;

namespace CongregationDirectoryManager.Core.Features.Documents.Application;

/// <summary>OCR language choice: value and display label.</summary>
public sealed record OcrLanguageOption(string Value, string Label);

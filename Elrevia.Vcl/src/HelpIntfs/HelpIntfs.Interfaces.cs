/*
 * Declares the help contracts: a viewer interface with keyword, table-of-contents and shutdown
 * calls, an extended viewer that adds topic and context lookup, and interfaces for a help manager,
 * a selector that picks among keywords, contents or viewers, and the help system itself.
 * Implementers must supply every member, including all inherited ones.
 */
using System;
using System.Runtime.InteropServices;
using Elrevia.Vcl.Classes;

namespace Elrevia.Vcl.HelpIntfs
{
    public interface ICustomHelpViewer
    {
        string GetViewerName();
        /// <summary>
        /// [In] on the string parameters only sets the marshalling direction and changes nothing
        /// for plain managed calls.
        /// </summary>
        int UnderstandsKeyword([In] string HelpString);
        TStringList GetHelpStrings([In] string HelpString);
        bool CanShowTableOfContents();
        void ShowTableOfContents();
        void ShowHelp([In] string HelpString);
        void NotifyID([In] int ViewerID);
        void SoftShutDown();
        void ShutDown();
    }
    public interface IExtendedHelpViewer : ICustomHelpViewer
    {
        bool UnderstandsTopic([In] string Topic);
        void DisplayTopic([In] string Topic);
        bool UnderstandsContext([In] int ContextID, [In] string HelpFileName);
        void DisplayHelpByContext([In] int ContextID, [In] string HelpFileName);
    }
    public interface IHelpManager
    {
        int GetHandle();
        string GetHelpFile();
        void Release([In] int ViewerID);
    }
    public interface IHelpSelector
    {
        int SelectKeyword(TStrings Keywords);
        int TableOfContents(TStrings Contents);
    }
    /// <summary>
    /// Any IHelpSelector2 is also an IHelpSelector, so it can be used wherever the base selector is
    /// expected.
    /// </summary>
    public interface IHelpSelector2 : IHelpSelector
    {
        int SelectContext(TStrings Viewers);
    }
    public interface IHelpSystem
    {
        void ShowHelp([In] string HelpKeyword, [In] string HelpFileName);
        void ShowContextHelp([In] int ContextID, [In] string HelpFileName);
        void ShowTableOfContents();
        void ShowTopicHelp([In] string Topic, [In] string HelpFileName);
        void AssignHelpSelector(IHelpSelector Selector);
        bool Hook(int Handle, System.String HelpFile, ushort Comand, int Data);
    }
    public interface ISpecialWinHelpViewer : IExtendedHelpViewer, ICustomHelpViewer
    {
        bool CallWinHelp(int Handle, [In] string HelpFile, ushort Command, int Data);
    }
}

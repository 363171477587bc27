/*
 * Contracts for a profile and its list item. IProfileModel carries the id, names, link and
 * on-board flags plus save, delete and program-link operations, while IProfileModelItem wraps one
 * as its IModel Value and adds display flags and a nested collection of on-board profile items.
 */
using System.Collections.ObjectModel;

namespace obrenix.allinone.interfaces.Model
{
    public interface IProfileModel
    {
        byte ProfileId { get; set; }
        string ProfileName { get; set; }
        string ModelName { get; set; }

        bool IsLinked { get; set; }
        bool IsOnBoard { get; set; }
        bool IsRenamed { get; set; }

        IProgramInfo LinkedProgramInfo { get; set; }

        void SaveToFile();
        void SaveToFile(string filePath);
        void Delete();

        void LinkToProgram(IProgramInfo app);
    }

    public interface IProfileModelItem: IModel<IProfileModel>
    {
        string ProfileImage { get; set; }
        bool IsSelected { get; set; }
        bool IsHover { get; set; }
        bool IsOnBoard { get; set; }
        bool IsLinked { get; set; }
        bool IsEditable { get; set; }

        IProgramInfo LinkedProgramInfo { get; set; }

        ObservableCollection<IProfileModelItem> OnBoardProfiles { get; set; }
    }
}

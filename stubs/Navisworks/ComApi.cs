// Stand-in for the Navisworks COM API and its bridge: the clash element, its tests, results and comments, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Navisworks.Api.Interop.ComApi;

namespace Autodesk.Navisworks.Api.ComApi
{
    public static class ComApiBridge
    {
        public static InwOpState10 State { get; set; } = new InwOpState10();
    }
}

namespace Autodesk.Navisworks.Api.Interop.ComApi
{
    public enum nwEObjectType { eObjectType_nwOpComment }

    public enum nwETestResultStatus { nwETestResultNew, nwETestResultActive, nwETestResultReviewed, nwETestResultApproved, nwETestResultResolved }

    // COM collections are 1-based.
    public class InwColl<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        public int Count => items.Count;
        public T this[int index] => items[index - 1];
        public void Add(T item) => items.Add(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InwClashTestsColl : InwColl<InwOclClashTest> { }

    public class InwCommentsColl : InwColl<InwOpComment> { }

    public class InwBase
    {
        public string ObjectName => GetType().Name.Substring(1);
    }

    public class InwOpState10
    {
        private readonly InwColl<InwBase> plugins = new InwColl<InwBase> { new InwOpClashElement() };
        private int lastCommentId;

        public InwColl<InwBase> Plugins() => plugins;

        /// <summary>
        /// Only comment objects are made here, each numbered from this state's counter starting at
        /// 1; any other type throws NotSupportedException, unlike Navisworks, whose factory creates
        /// many kinds of object.
        /// </summary>
        public object ObjectFactory(nwEObjectType type, object arg1, object arg2) =>
            type == nwEObjectType.eObjectType_nwOpComment ? new InwOpComment { nwID = ++lastCommentId } : throw new NotSupportedException(type.ToString());
    }

    public class InwOpClashElement : InwBase
    {
        private readonly InwClashTestsColl tests = new InwClashTestsColl();
        public InwClashTestsColl Tests() => tests;
    }

    public class InwOclClashTest
    {
        private readonly InwColl<InwOclTestResult> testResults = new InwColl<InwOclTestResult>();
        public string name { get; set; }
        public string Name => name;
        public InwColl<InwOclTestResult> results() => testResults;
    }

    public class InwOclTestResult
    {
        private readonly InwCommentsColl comments = new InwCommentsColl();
        public string name { get; set; }
        public nwETestResultStatus status { get; set; }
        public DateTime CreatedTime { get; set; } = DateTime.Now;
        public InwCommentsColl Comments() => comments;
    }

    public class InwOpComment
    {
        public string User { get; set; }
        public string Body { get; set; }
        public int nwID { get; set; }
    }
}

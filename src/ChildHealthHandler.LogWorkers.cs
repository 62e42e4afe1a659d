/*
 * Each nested worker takes a list of entries in ListRz and passes it to
 * JDBGeneral.DbHelper.ExecuteSqlTran, but only when the list is not empty. Any exception is caught
 * and written through BusinessLogic.bRzexcption.WriteExcption, using a per-worker label and the
 * owning handler's currentOperator. The workers share no state with each other. The caller must
 * set the fields before invoking a run method, because those methods take no arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AppEtbj
{
    public partial class ChildHealthHandler
    {
        //删除日志事务
        private sealed class DeleteWorker
        {
            /// <summary>
            /// Must be non-null before RunDeleteTran runs; a null list throws at the Count check,
            /// inside the try, so it ends up in the catch block.
            /// </summary>
            public System.Collections.ArrayList ListRz;
            /// <summary>
            /// Read only in the catch block for currentOperator, so a null Owner makes the error
            /// logging itself throw out of the method.
            /// </summary>
            public ChildHealthHandler Owner;

            internal void RunDeleteTran()
            {
                try
                {
                    // An empty list skips the database call, so zero entries means no work and no
                    // log entry.
                    if (ListRz.Count > 0)
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(ListRz);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is swallowed here, so the caller never learns that the call
                    // failed. The "delete" label is also used by DeleteBatchWorker and
                    // DeleteRecordWorker, so the label alone does not tell these workers apart.
                    BusinessLogic.bRzexcption.WriteExcption("delete", ex, Owner.currentOperator);
                }
            }
        }

        //批量删除日志事务
        private sealed class DeleteBatchWorker
        {
            public System.Collections.ArrayList ListRz;
            public ChildHealthHandler Owner;

            internal void RunDeleteBatch()
            {
                try
                {
                    if (ListRz.Count > 0)
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(ListRz);
                    }
                }
                catch (Exception ex)
                {
                    // Same "delete" label as DeleteWorker, so the source is not distinguishable by
                    // label.
                    BusinessLogic.bRzexcption.WriteExcption("delete", ex, Owner.currentOperator);
                }
            }
        }

        //修改日志事务
        private sealed class EditWorker
        {
            public System.Collections.ArrayList ListRz;
            public ChildHealthHandler Owner;

            internal void RunEditTran()
            {
                try
                {
                    if (ListRz.Count > 0)
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(ListRz);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged under "edit", the same label both EditBatchWorker
                    // methods use.
                    BusinessLogic.bRzexcption.WriteExcption("edit", ex, Owner.currentOperator);
                }
            }
        }

        //删除记录日志事务
        private sealed class DeleteRecordWorker
        {
            public System.Collections.ArrayList ListRz;
            public ChildHealthHandler Owner;

            internal void RunDeleteRecords()
            {
                try
                {
                    if (ListRz.Count > 0)
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(ListRz);
                    }
                }
                catch (Exception ex)
                {
                    BusinessLogic.bRzexcption.WriteExcption("delete", ex, Owner.currentOperator);
                }
            }
        }

        //批量修改日志事务
        private sealed class EditBatchWorker
        {
            public System.Collections.ArrayList ListRz;
            public ChildHealthHandler Owner;

            /// <summary>
            /// Its body and label are identical to RunEditBatch, so calling both passes the same
            /// list to ExecuteSqlTran twice.
            /// </summary>
            internal void RunEditTran()
            {
                try
                {
                    if (ListRz.Count > 0)
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(ListRz);
                    }
                }
                catch (Exception ex)
                {
                    BusinessLogic.bRzexcption.WriteExcption("edit", ex, Owner.currentOperator);
                }
            }

            internal void RunEditBatch()
            {
                try
                {
                    if (ListRz.Count > 0)
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(ListRz);
                    }
                }
                catch (Exception ex)
                {
                    BusinessLogic.bRzexcption.WriteExcption("edit", ex, Owner.currentOperator);
                }
            }
        }

        //保存上下文
        private sealed class SaveContext
        {
            /// <summary>
            /// Groups the list and the handler so that VerificationSaveWorker can reach both
            /// through one reference.
            /// </summary>
            public System.Collections.ArrayList ListRz;
            public ChildHealthHandler Owner;
        }

        //验证申请流水保存
        private sealed class VerificationSaveWorker
        {
            public List<DataModels.OrderRecord> VerificationRecords;
            /// <summary>
            /// Context, Context.ListRz and Context.Owner must all be set, because the callback
            /// reads the list and the operator through this reference.
            /// </summary>
            public SaveContext Context;

            internal void SaveVerificationCallBack()
            {
                try
                {
                    if (Context.ListRz.Count > 0)
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(Context.ListRz);
                    }
                }
                catch (Exception ex)
                {
                    // Logged under "jzjlSaveCallBack", which separates these failures from the
                    // delete and edit workers.
                    BusinessLogic.bRzexcption.WriteExcption("jzjlSaveCallBack", ex, Context.Owner.currentOperator);
                }
            }
        }

        //接种记录删除事务
        private sealed class JzjlDeleteWorker
        {
            public System.Collections.ArrayList ListRz;
            public ChildHealthHandler Owner;

            internal void RunJzjlDeleteTran()
            {
                try
                {
                    if (ListRz.Count > 0)
                    {
                        JDBGeneral.DbHelper.ExecuteSqlTran(ListRz);
                    }
                }
                catch (Exception ex)
                {
                    // The "jzjlDelete" label keeps these failures apart from the generic "delete"
                    // entries.
                    BusinessLogic.bRzexcption.WriteExcption("jzjlDelete", ex, Owner.currentOperator);
                }
            }
        }
    }
}

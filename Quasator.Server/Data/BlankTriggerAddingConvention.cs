/*
 * A model-finalizing convention that gives each table-mapped entity type a placeholder trigger
 * named after its table, plus one for each extra table fragment. A trigger is added only when no
 * declared trigger already resolves to a name for that table. Because it runs as the model is
 * finalized, triggers configured explicitly elsewhere are already declared when it checks.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace Quasator.Server.Data;

public class BlankTriggerAddingConvention : IModelFinalizingConvention
{
    public virtual void ProcessModelFinalizing(
        IConventionModelBuilder modelBuilder,
        IConventionContext<IConventionModelBuilder> context)
    {
        foreach (var entityType in modelBuilder.Metadata.GetEntityTypes())
        {
            var table = StoreObjectIdentifier.Create(entityType, StoreObjectType.Table);
            // For example, an entity mapped to table Orders with no trigger gets Orders_Trigger,
            // while one already declaring a trigger named for Orders is left alone.
            if (table is not null && entityType.GetDeclaredTriggers().All(t => t.GetDatabaseName(table.Value) is null))
            {
                entityType.Builder.HasTrigger(table.Value.Name + "_Trigger");
            }

            // With entity splitting, parts of an entity map to further tables, and each such
            // fragment table gets its own check and trigger.
            foreach (var fragment in entityType.GetMappingFragments(StoreObjectType.Table))
            {
                if (entityType.GetDeclaredTriggers().All(t => t.GetDatabaseName(fragment.StoreObject) is null))
                {
                    entityType.Builder.HasTrigger(fragment.StoreObject.Name + "_Trigger");
                }
            }
        }
    }
}

/*
 * An entry point that builds a TestSpecification from business contexts, a new UsageContext and a
 * default TestStrategy around a Product tagged "Chainsaw". It passes that with the Product type to
 * ARControllerFactory, creates a controller over an empty list and displays it.
 */
using System.Collections;

using Transparent.Factory;
using Transparent.Orchestration;
using System.Collections.Generic;

namespace Transparent.Test.Controller {
    public class TestFactory {

        [System.STAThread]
        public static void Main() {

            // CreateBusinessContexts gets its own new TestSpecification, separate from spec.
            TestSpecification spec = new TestSpecification(CreateBusinessContexts(new TestSpecification()), CreateUsageContext(), SelectDefaultStrategy());

            ARControllerFactory cFactory = new ARControllerFactory(typeof(Product), spec);

            IList list =  CreateList(); // Collection of Objects = Model

            IAppCommand controller = cFactory.CreateInstance(list);

            cFactory.Display(controller);
        }

        /// <summary>
        /// Returns an empty ArrayList, so the controller is created with no model objects.
        /// </summary>
        public static IList CreateList() {
            IList list = new ArrayList();

            return list;
        }

        public static Dictionary<string, IBusinessObject> CreateBusinessContexts(ARControllerSpecification spec) {
            Dictionary<string, IBusinessObject> contexts = new Dictionary<string, IBusinessObject>();

            // The result is ignored, and the returned dictionary is always empty.
            spec.AvailableActionsInContext();

            // DO NOT LIST ACTIONS SEPARATELY LISTED IN AvailableActionsInContext

            return contexts;
        }

        public static IUsageContext CreateUsageContext() {

            return new UsageContext();
        }

        public static IStrategy SelectDefaultStrategy() {

            return new TestStrategy(new Product("Chainsaw"), new UsageContext());
        }
    }

}

-- K = 75, h = ProductID. A (h 1): weeks 1+2 in one run (75 + 20 = 95 < 150), week 3 alone
-- (75 < 2*100 holding). B (h 3): one run, 75 + 75, ties with two, 75 + 75; the shorter run stays.
INSERT INTO t_Products VALUES (1, 'A', 1), (2, 'B', 3);
INSERT INTO t_SalesForecast VALUES (1, '2004-04-01', 10), (1, '2004-04-08', 20), (1, '2004-04-15', 100),
	(2, '2004-04-01', 5), (2, '2004-04-08', 25);
